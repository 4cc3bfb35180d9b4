/*
 * Exercises QR check-in end to end. Each test seeds a clinic, a patient and that patient's QR
 * record, enables QR on a serial device, starts a script that serves the device, and opens a
 * signage form that must have opened a port. Scan feeds bytes to that port and runs the form's
 * data handler on a worker thread while the UI is pumped. Tests then read the visit table, the
 * catch log and the popup image. Dispose closes popups, port and form, restores the config, and
 * only then kills the script.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZalviVia.QR;

namespace ZalviVia.Tests
{
    /// <summary>QR reception through the scanner stand-in (stubs/scanner.sh) on /dev/ttyUSB9.</summary>
    public class QrTests : IDisposable
    {
        private const string PortName = "/dev/ttyUSB9";
        private const string Serial = "motion_ABCDEFGHIJKLMNOPQR";
        /// <summary>
        /// Second argument given to the scanner script; Scan writes to this file, and the bytes
        /// then arrive on the port.
        /// </summary>
        private static readonly string ScannerEnd = Path.Combine(Temp.Folder("scanner"), "scanner");
        private readonly Process scanner;
        private readonly SignageForm form;

        public QrTests()
        {
            Web.Start();
            // Empties the tables and registers this machine, so each test starts with no visits
            // and an empty catch log.
            Db.Clinic();
            // The age check in ScanAcceptsThePatientAsANewVisit expects the current year minus
            // 1990 for this patient.
            Db.Exec("INSERT INTO MOTION.PTNT_INFO VALUES (@0, 'P001', '홍길동', '010-1234-5678', '900101-1234567')", Db.Ykiho);
            // Ties Serial to this clinic's code, so scanning Serial is expected to land on patient
            // P001.
            Db.Exec("INSERT INTO QR.QR_INFO VALUES (@0, @1, '홍길동', '01012345678')", Db.Ykiho, Serial);
            // Written before the form is constructed, as Config requires.
            Db.Config(Application.StartupPath, $"QR_ENABLED=1\nQR_COM={PortName}\n");

            scanner = Process.Start(new ProcessStartInfo("sh", $"\"{Temp.Root}/stubs/scanner.sh\" {PortName} \"{ScannerEnd}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the script reports the device ready, so the form opens a port that
            // exists.
            Assert.Equal("connected", scanner.StandardOutput.ReadLine());
            // Set before the form is built; PortThatCannotBeOpenedLeavesTheSignageFormWithoutQr
            // checks that a failed port leaves it true.
            Program.IsInterNet = true;
            form = new SignageForm();
            form.Show();
            Assert.NotNull(form.Port);
        }

        public void Dispose()
        {
            // ToList copies the forms first, because disposing them changes Application.OpenForms
            // during the loop.
            foreach (QrPopupForm popup in Application.OpenForms.OfType<QrPopupForm>().ToList())
                popup.Dispose();
            // The port is closed while the script that holds its device is still running.
            form.Port?.Close();
            form.Dispose();
            // Rewrites the config with only the database address.
            Db.Config(Application.StartupPath);
            Process.Start("kill", scanner.Id.ToString()).WaitForExit();
            scanner.WaitForExit();
        }

        /// <summary>The scanner sends data; then the handler the program registered on its port runs,
        /// on another thread as DataReceived would (Mono never raises it on Linux).</summary>
        private void Scan(string data)
        {
            // data.Length equals the byte count only because the data is ASCII.
            using (FileStream end = new FileStream(ScannerEnd, FileMode.Open, FileAccess.Write))
                end.Write(System.Text.Encoding.ASCII.GetBytes(data), 0, data.Length);
            // Waits up to 5 seconds for every byte, so the handler sees the whole chunk at once.
            Assert.True(Ui.PumpUntil(() => form.Port.BytesToRead >= data.Length, 5));
            FieldInfo key = typeof(SerialPort).GetField("data_received", BindingFlags.Instance | BindingFlags.NonPublic);
            // The delegate the form added to DataReceived is kept in Component.Events under
            // SerialPort's private data_received key.
            EventHandlerList events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form.Port);
            SerialDataReceivedEventHandler handler = (SerialDataReceivedEventHandler)events[key.GetValue(form.Port)];
            // Runs off the UI thread, so any Invoke back onto the form can complete while this
            // thread pumps messages.
            Task raised = Task.Run(() => handler(form.Port, null));
            Assert.True(Ui.PumpUntil(() => raised.IsCompleted, 20));
            // Rethrows any exception from the handler, wrapped in an AggregateException.
            raised.Wait();
            // A condition that never holds just pumps for 0.2 s, letting posted UI work such as
            // showing the popup finish.
            Ui.PumpUntil(() => false, 0.2);
        }

        private static QrPopupForm Popup => Application.OpenForms.OfType<QrPopupForm>().LastOrDefault();

        /// <summary>
        /// Identifies the result by matching pixel (1,1) of the popup's picture against that pixel
        /// of each result image; returns null when none matches.
        /// </summary>
        private static string Shown(QrPopupForm popup)
        {
            Color pixel = ((Bitmap)Ui.Field<PictureBox>(popup, "FormPictureBox").Image).GetPixel(1, 1);
            foreach (string result in new[] { "접수성공", "이미접수", "접수실패" })
                if (((Bitmap)Properties.Resources.ResourceManager.GetObject(result)).GetPixel(1, 1) == pixel)
                    return result;
            return null;
        }

        private static DataTable Visits()
        {
            return Db.Table("SELECT * FROM MOTION.PTNT_DETL ORDER BY VIST_SN");
        }

        [Theory]
        [InlineData(false, "00001", "C01")]
        [InlineData(true, "00002", "C02")]
        public void ScanAcceptsThePatientAsANewVisit(bool visitedBefore, string vistSn, string diagnosis)
        {
            // With an earlier visit 00001 present, the new visit must be 00002 with diagnosis C02;
            // without one, 00001 with C01.
            if (visitedBefore)
                Db.Exec("INSERT INTO MOTION.PTNT_DETL (YKIHO, PAT_NO, VIST_SN, PRGR_STAT_CD, ACPT_DD, ACPT_TM) VALUES (@0, 'P001', '00001', 'B', '20250101', '0900')", Db.Ykiho);
            DateTime now = DateTime.Now;

            Scan(Serial + "\r\n");

            DataRow visit = Visits().Rows.Cast<DataRow>().Single(r => (string)r["VIST_SN"] == vistSn);
            int age = now.Year - 1990; // born 1 January 1990
            Assert.Equal(age, visit["VIST_AGE"]);
            Assert.Equal("B", visit["PRGR_STAT_CD"]);
            Assert.Equal(diagnosis, visit["DIAG_TP_CD"]);
            Assert.Equal(now.ToString("yyyyMMdd"), visit["ACPT_DD"]);
            // CompareOrdinal gives the difference at the first unequal character: 0 within the
            // same minute, 1 from 0959 to 1000 or 0929 to 0930, but -2 across midnight from 2359
            // to 0000.
            Assert.InRange(string.CompareOrdinal((string)visit["ACPT_TM"], now.ToString("HHmm")), 0, 1);
            Assert.Equal(visitedBefore ? 2 : 1, Visits().Rows.Count);
            // INSERTAcpt in the catch log marks the path that adds a new visit row.
            Assert.Equal("INSERTAcpt", Db.Scalar("SELECT METHOD_NAME FROM MOTION.QR_CATCH_LOG WHERE PAT_NO = 'P001' AND QUERY LIKE '%INSERT INTO PTNT_DETL%'"));

            Assert.Equal("접수성공", Shown(Popup));
            Assert.Equal("홍길동 (010-1234-5678) ", Ui.Field<Label>(Popup, "statusLabel").Text);
            // The flag stays set while the popup is up; ScanWhilePopupIsOpenIsDrainedAndNotHandled
            // shows what it does to later scans.
            Assert.True(form.isQrPopupFormOpen);
        }

        [Fact]
        public void ScanAcceptsTodaysReservationInsteadOfAddingAVisit()
        {
            string today = DateTime.Now.ToString("yyyyMMdd");
            // A reservation for today in state A; the scan must accept this row (UPDATEAcpt)
            // instead of inserting another.
            Db.Exec("INSERT INTO MOTION.PTNT_DETL (YKIHO, PAT_NO, VIST_SN, PRGR_STAT_CD, RSRV_DD, RSRV_TM) VALUES (@0, 'P001', '00001', 'A', @1, '2330')", Db.Ykiho, today);

            Scan(Serial + "\r\n");

            DataRow visit = Visits().Rows.Cast<DataRow>().Single();
            Assert.Equal("B", visit["PRGR_STAT_CD"]);
            Assert.Equal(today, visit["ACPT_DD"]);
            Assert.Equal("C01", visit["DIAG_TP_CD"]);
            Assert.Equal("UPDATEAcpt", Db.Scalar("SELECT METHOD_NAME FROM MOTION.QR_CATCH_LOG"));
            Assert.Equal("접수성공", Shown(Popup));
        }

        [Fact]
        public void ScanArrivingInPiecesIsHandledOnceItsLineEndArrives()
        {
            // Ten characters with no line end must not produce a popup.
            Scan(Serial.Substring(0, 10));
            Assert.Null(Popup);

            // The rest plus CRLF yields one visit, so both pieces were read as one code.
            Scan(Serial.Substring(10) + "\r\n");

            Assert.Equal(1, Visits().Rows.Count);
            Assert.Equal("접수성공", Shown(Popup));
        }

        [Fact]
        public void SecondScanWithinTenMinutesIsARepetition()
        {
            Scan(Serial + "\r\n");
            Popup.Dispose();
            // Cleared by hand, since otherwise the second scan would be drained.
            form.isQrPopupFormOpen = false;

            // An immediate rescan adds no visit and shows the repeat image.
            Scan(Serial + "\r\n");

            Assert.Equal(1, Visits().Rows.Count);
            Assert.Equal("이미접수", Shown(Popup));
        }

        /// <summary>
        /// Cases in order: an unknown code of the usual form, a known code whose patient row is
        /// deleted, a short code, and a code without the motion_ prefix.
        /// </summary>
        [Theory]
        [InlineData("motion_ZZZZZZZZZZZZZZZZZZ\r\n", null)]
        [InlineData(Serial + "\r\n", "DELETE FROM MOTION.PTNT_INFO")]
        [InlineData("motion_SHORT\r\n", null)]
        [InlineData("ABCDEFGHIJKLMNOPQRSTUVWXYZ\r\n", null)]
        public void UnknownOrMalformedScanFails(string data, string change)
        {
            if (change != null)
                Db.Exec(change);

            Scan(data);

            Assert.Equal(0, Visits().Rows.Count);
            Assert.Equal("접수실패", Shown(Popup));
        }

        [Fact]
        public void PortThatCannotBeOpenedLeavesTheSignageFormWithoutQr()
        {
            const string unusable = "/dev/ttyUSB8";
            // A regular file at a device path exists but is not a terminal, so opening it as a
            // serial port fails.
            File.WriteAllText(unusable, "not a terminal");
            Db.Config(Application.StartupPath, $"QR_ENABLED=1\nQR_COM={unusable}\n");
            try
            {
                using (SignageForm other = new SignageForm())
                {
                    Assert.False(other.Port.IsOpen);
                    Assert.True(Program.IsInterNet);
                }
            }
            finally
            {
                File.Delete(unusable);
            }
        }

        [Fact]
        public void ScanWhilePopupIsOpenIsDrainedAndNotHandled()
        {
            form.isQrPopupFormOpen = true;

            Scan(Serial + "\r\n");

            // Zero bytes left shows the handler read the scan away even though nothing was
            // handled.
            Assert.Equal(0, form.Port.BytesToRead);
            Assert.Equal(0, Visits().Rows.Count);
            Assert.Null(Popup);
        }
    }
}
