/*
 * Drives the signage forms in-process with the internet flag cleared, reaching private fields and
 * protected methods through the Ui helpers. Ui.PumpUntil keeps the message loop running while a
 * test waits. The tests cover the QR result popup (its text, the image for each status and its
 * self-closing countdown) and the message box's Korean captions and returned button. They also
 * cover a click on the player toggling the taskbar, and offline playback of the playlist that
 * SavePlaylist writes into the SQLite database at SignageForm.strConn. Timings rely on the media
 * player stub: it raises state 3 when a medium starts and ends non-image media after
 * EndAfterMilliseconds.
 */
using AxWMPLib;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;
using ZalviVia.Common;
using ZalviVia.Properties;

namespace ZalviVia.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// Clears Program.IsInterNet before the form is built. OnlineTests sets it to true in the
        /// same place for the online path.
        /// </summary>
        private static SignageForm OfflineForm()
        {
            Program.IsInterNet = false;
            return new SignageForm();
        }

        /// <summary>
        /// Compares two images by the single pixel at (1,1) only. The image must be a Bitmap at
        /// least 2x2 pixels.
        /// </summary>
        private static Color PixelOf(Image image)
        {
            return ((Bitmap)image).GetPixel(1, 1);
        }

        [Fact]
        public void QrPopupShowsTheResultAndClosesItselfAfterItsCountdown()
        {
            using (SignageForm owner = OfflineForm())
            {
                // Creating the popup with an owner already marks the owner's isQrPopupFormOpen,
                // before Show is called.
                QrPopupForm popup = new QrPopupForm("SUCCESS", "홍길동", "010-1234-5678", owner);
                Assert.True(owner.isQrPopupFormOpen);
                Stopwatch watch = Stopwatch.StartNew();
                popup.Show();
                Label status = Ui.Field<Label>(popup, "statusLabel");
                Assert.True(status.Visible);
                // The status text is the name, then the phone number in parentheses, then a
                // trailing space.
                Assert.Equal("홍길동 (010-1234-5678) ", status.Text);
                Assert.Equal(PixelOf(Resources.접수성공), PixelOf(Ui.Field<PictureBox>(popup, "FormPictureBox").Image));
                // The popup must dispose itself within 8 s, but no sooner than 3 s after Show.
                // Closing must also clear the owner's flag.
                Assert.True(Ui.PumpUntil(() => popup.IsDisposed, 8));
                Assert.InRange(watch.Elapsed.TotalSeconds, 3, 6);
                Assert.False(owner.isQrPopupFormOpen);
            }
        }

        [Theory]
        [InlineData("REPETITION", "이미접수")]
        [InlineData("FAIL", "접수실패")]
        public void QrPopupShowsTheImageOfEachOtherResult(string status, string image)
        {
            // A null owner is accepted. For these statuses the status label stays hidden and only
            // the image changes.
            using (QrPopupForm popup = new QrPopupForm(status, "홍길동", "010-1234-5678", null))
            {
                popup.Show();
                Assert.False(Ui.Field<Label>(popup, "statusLabel").Visible);
                // The expected bitmap is fetched by its resource name, so one theory covers both
                // statuses.
                Bitmap expected = (Bitmap)Resources.ResourceManager.GetObject(image);
                Assert.Equal(PixelOf(expected), PixelOf(Ui.Field<PictureBox>(popup, "FormPictureBox").Image));
            }
        }

        [Fact]
        public void MessageBoxShowsTheTextWithKoreanButtonsAndReturnsThePressedOne()
        {
            string text = null;
            List<string> captions = new List<string>();
            // The timer ticks on the UI thread inside the modal ShowDialog loop and acts once the
            // shared Instance is visible. It reads the text label (Controls[1]) and the visible
            // buttons (Controls[2..4]), then clicks Controls[3]. With YesNoCancel the buttons are
            // Yes, No and Cancel, so that click must return No. The stub's localization provider
            // echoes ids such as "Yes", so the Korean captions can appear only if MoTMessageBox
            // has installed another provider.
            Timer press = new Timer { Interval = 100 };
            press.Tick += (s, e) =>
            {
                if (!RadMessageBox.Instance.Visible)
                    return;
                press.Stop();
                text = RadMessageBox.Instance.Controls[1].Text;
                for (int i = 2; i < 5; i++)
                    if (RadMessageBox.Instance.Controls[i].Visible)
                        captions.Add(RadMessageBox.Instance.Controls[i].Text);
                Ui.Call(RadMessageBox.Instance.Controls[3], "OnClick", EventArgs.Empty);
            };
            press.Start();

            DialogResult result = MoTMessageBox.Show(null, "재생목록을 지울까요?", "확인", MessageBoxButtons.YesNoCancel, RadMessageIcon.Question);

            Assert.Equal(DialogResult.No, result);
            Assert.Equal("재생목록을 지울까요?", text);
            Assert.Equal(new[] { "네", "아니오", "취소" }, captions);
        }

        [Fact]
        public void ClickOnThePlayerTogglesTheTaskbar()
        {
            using (SignageForm form = OfflineForm())
            {
                AxWindowsMediaPlayer player = Ui.Field<AxWindowsMediaPlayer>(form, "axWindowsMediaPlayer1");
                // Showing the taskbar first gives a known start state. The first click must hide
                // it and the second must show it again. This needs a desktop that has a
                // Shell_TrayWnd window.
                int taskbar = Program.FindWindow("Shell_TrayWnd", "");
                Program.ShowTaskbar();

                Ui.Call(player, "OnClick", EventArgs.Empty);
                Assert.False(Program.IsWindowVisible(taskbar));

                Ui.Call(player, "OnClick", EventArgs.Empty);
                Assert.True(Program.IsWindowVisible(taskbar));
            }
        }

        [Fact]
        public void OfflinePlaysTheSavedPlaylistInOrderAndWrapsAround()
        {
            // Two 4x4 PNGs and an empty .mp4 are enough, because the stub player never reads
            // non-image files. The playlist times are 1, 9 and 2 seconds.
            string folder = Path.Combine(Path.GetTempPath(), "zalvivia-media");
            Directory.CreateDirectory(folder);
            string first = Path.Combine(folder, "first.png"), clip = Path.Combine(folder, "clip.mp4"), last = Path.Combine(folder, "last.png");
            using (Bitmap bitmap = new Bitmap(4, 4))
            {
                bitmap.Save(first, ImageFormat.Png);
                bitmap.Save(last, ImageFormat.Png);
            }
            File.WriteAllText(clip, "");
            SavePlaylist(Tuple.Create(first, 1), Tuple.Create(clip, 9), Tuple.Create(last, 2));

            using (SignageForm form = OfflineForm())
            {
                AxWindowsMediaPlayer player = Ui.Field<AxWindowsMediaPlayer>(form, "axWindowsMediaPlayer1");
                List<Tuple<string, double>> played = new List<Tuple<string, double>>();
                Stopwatch watch = Stopwatch.StartNew();
                // The stub raises state 3 once for each URL it is given, so each entry records one
                // medium starting and the time it started.
                player.PlayStateChange += (s, e) =>
                {
                    if (e.newState == 3)
                        played.Add(Tuple.Create(player.URL, watch.Elapsed.TotalSeconds));
                };

                form.Show();
                // Traced timing: first.png holds for its 1 s, and clip.mp4 ignores its 9 s because
                // the stub ends it with state 8 after 2000 ms. last.png then holds 2 s, after
                // which the list wraps back to first.png, so four starts arrive within about 6 s.
                Assert.True(Ui.PumpUntil(() => played.Count >= 4, 20));

                Assert.Equal(new[] { first, clip, last, first }, played.ConvertAll(p => p.Item1));
                // An image stays for its PLAY_TIME (plus up to one check of a second); a video until it ends.
                Assert.InRange(played[1].Item2 - played[0].Item2, 1, 2.5);
                Assert.InRange(played[2].Item2 - played[1].Item2, AxWindowsMediaPlayer.EndAfterMilliseconds / 1000.0, 3.5);
                Assert.InRange(played[3].Item2 - played[2].Item2, 2, 3.5);
            }
        }

        /// <summary>
        /// Replaces the whole saved playlist. It creates the table if needed, deletes every row,
        /// then inserts the entries with num counting from 1 in argument order, along with each
        /// file path and its time in seconds. OnlineTests uses it too.
        /// </summary>
        internal static void SavePlaylist(params Tuple<string, int>[] entries)
        {
            using (SQLiteConnection conn = new SQLiteConnection(SignageForm.strConn))
            {
                conn.Open();
                new SQLiteCommand("CREATE TABLE IF NOT EXISTS tbl_signagePlayList (num INT, fileINfo VARCHAR(500), time INT)", conn).ExecuteNonQuery();
                new SQLiteCommand("DELETE FROM tbl_signagePlayList", conn).ExecuteNonQuery();
                for (int i = 0; i < entries.Length; i++)
                {
                    SQLiteCommand insert = new SQLiteCommand("INSERT INTO tbl_signagePlayList (num, fileINfo, time) VALUES (@num, @file, @time)", conn);
                    insert.Parameters.AddWithValue("@num", i + 1);
                    insert.Parameters.AddWithValue("@file", entries[i].Item1);
                    insert.Parameters.AddWithValue("@time", entries[i].Item2);
                    insert.ExecuteNonQuery();
                }
            }
        }
    }
}
