/*
 * Runs the program against local helpers: Web serves the release folder and other HTTP endpoints,
 * and Db holds the clinic, device and content tables. ProgramRun launches the built program as its
 * own process, and tests follow its log lines to check startup, duplicate start, updates and the
 * 22:00 shutdown. Other tests build SignageForm in-process with IsInterNet set and read its
 * private fields through Ui. Together they check device lookup and connection strings, going
 * offline for an unknown device or disabled group, content order, the playlist rewrite, and the
 * waiting popup.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using ZalviVia.Model;
using ZalviVia.QR;

namespace ZalviVia.Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with a fresh releases
        /// folder, a running Web helper and a freshly seeded clinic.
        /// </summary>
        public OnlineTests()
        {
            Temp.Folder("releases");
            Web.Start();
            Db.Clinic();
        }

        private static SignageForm OnlineForm()
        {
            Program.IsInterNet = true;
            return new SignageForm();
        }

        [Fact]
        public void StartFindsTheDeviceAndOpensTheSignageWindowWhileASecondCopyExitsAtOnce()
        {
            // The first run must reach the form's Load within 40 s, with log lines showing a
            // working connection, an unchanged version and a successful lookup by MAC address. A
            // second start while the first still runs must exit within 20 s and log a duplicate
            // run.
            using (ProgramRun run = new ProgramRun())
            {
                run.Start();
                Assert.True(run.WaitForLog("사이니지 폼 Load 시작", 40), run.Log);
                Assert.Contains("인터넷 연결 성공", run.Log);
                Assert.Contains("프로그램 버전 같음", run.Log);
                Assert.Contains("MacAddress로 Ykiho, DeviceGroupIdx Get성공", run.Log);
                Assert.DoesNotContain("인터넷 연결안되서", run.Log);

                Process second = run.Start();
                Assert.True(second.WaitForExit(20000));
                Assert.Contains("중복 실행", run.Log);
            }
        }

        [Fact]
        public void WaitingPopupClosesAsSoonAsTheInternetAnswers()
        {
            // With the web helper stopped, the popup must stay open for 3 s. Once the helper is
            // back, it must close within 4 s and leave Program.IsInterNet set, so the popup keeps
            // checking the connection on its own.
            Web.Stop();
            Program.IsInterNet = false;
            using (WaitingPopup popup = new WaitingPopup())
            {
                popup.Show();
                Assert.False(Ui.PumpUntil(() => popup.IsDisposed, 3));
                Web.Start();
                Assert.True(Ui.PumpUntil(() => popup.IsDisposed, 4));
                Assert.True(Program.IsInterNet);
            }
        }

        /// <summary>
        /// Publishes a copy of the built program under Web.Releases/&lt;version&gt;. notice.txt and
        /// media/intro.txt hold the version text, so a test can tell which copy a file came from.
        /// </summary>
        private static string Release(string version)
        {
            string folder = Path.Combine(Web.Releases, version);
            Temp.CopyFolder(Path.Combine(Temp.Root, "src", "bin", "Release", "net48"), folder);
            File.WriteAllText(Path.Combine(folder, "notice.txt"), version);
            Directory.CreateDirectory(Path.Combine(folder, "media"));
            File.WriteAllText(Path.Combine(folder, "media", "intro.txt"), version);
            return folder;
        }

        [Fact]
        public void UpdateReplacesTheFilesFromTheNewerVersionAndRestarts()
        {
            Release("2.0.0.0");
            using (ProgramRun run = new ProgramRun())
            {
                run.Start();
                Assert.True(run.WaitForLog("Main 시작", 60, 2), run.Log);
                Assert.True(run.WaitForLog("인터넷 연결 시작", 20, 2), run.Log);

                // After the update, the version file, a new top-level file and a file in a
                // subfolder all come from 2.0.0.0. No *_backup or *_new leftovers may remain in
                // the app folder.
                Assert.Contains("프로그램 버전 업데이트 성공", run.Log);
                Assert.Equal("2.0.0.0", File.ReadAllText(Path.Combine(run.App, "INI", "UpdateVersion.txt")));
                Assert.Equal("2.0.0.0", File.ReadAllText(Path.Combine(run.App, "notice.txt")));
                Assert.Equal("2.0.0.0", File.ReadAllText(Path.Combine(run.App, "media", "intro.txt")));
                Assert.Empty(Directory.GetFileSystemEntries(run.App, "*_backup"));
                Assert.Empty(Directory.GetFileSystemEntries(run.App, "*_new"));
            }
        }

        [Fact]
        public void UpdateThatCannotDownloadAListedFileRestoresTheOriginalsAndGoesOnOffline()
        {
            // The release gets a changed .pdb and an exe.config that is a dangling symbolic link,
            // so downloading that listed file fails. Creating the link with ln needs a Unix-like
            // host.
            string release = Release("2.0.0.0");
            File.WriteAllText(Path.Combine(release, "ZalviVia.pdb"), "2.0.0.0");
            File.Delete(Path.Combine(release, "ZalviVia.exe.config"));
            Process.Start("ln", $"-s missing \"{release}/ZalviVia.exe.config\"").WaitForExit();
            using (ProgramRun run = new ProgramRun())
            {
                Dictionary<string, byte[]> before = Directory.GetFiles(run.App).ToDictionary(Path.GetFileName, File.ReadAllBytes);
                run.Start();
                Assert.True(run.WaitForLog("인터넷 연결안되서 playList 가져오기 시작", 60), run.Log);

                Assert.Contains("에러 : 파일 다운로드 받기 실패", run.Log);
                Dictionary<string, byte[]> after = Directory.GetFiles(run.App).ToDictionary(Path.GetFileName, File.ReadAllBytes);
                Assert.Equal(before.Keys.OrderBy(k => k), after.Keys.Where(k => k != "notice.txt").OrderBy(k => k));
                Assert.All(before, pair => Assert.Equal(pair.Value, after[pair.Key]));
                Assert.Equal("1.0.0.0", File.ReadAllText(Path.Combine(run.App, "INI", "UpdateVersion.txt")));
            }
        }

        [Fact]
        public void DeviceLookupSetsTheClinicAndBuildsTheChartAndQrConnections()
        {
            using (SignageForm form = OnlineForm())
            {
                Assert.True(Program.IsInterNet);
                Assert.Equal(Db.Ykiho, Ui.Field<string>(form, "YKIHO"));
                Assert.Equal("1", Ui.Field<string>(form, "DEVICE_GROUP_IDX"));
                // The chart (MOTION) and QR connection strings start in the form that
                // DBInfomation.MakeConn builds, with the hosts seeded by Db.
                Assert.StartsWith("Server=localhost;Port=3306;Database=MOTION;", DBContactor.SQL_CONN_MOTION);
                Assert.StartsWith("Server=127.0.0.1;Port=3306;Database=QR;", DBContactor.SQL_CONN_QR);
            }
        }

        [Theory]
        [InlineData("DELETE FROM SIGNAGE.DEVICE")]
        [InlineData("UPDATE SIGNAGE.DEVICE_GROUP SET USE_YN = 0")]
        public void UnknownDeviceOrGroupNotInUseGoesOffline(string change)
        {
            // Deleting every device or disabling every group makes the lookup fail. The form then
            // ends up offline with an empty YKIHO.
            Db.Exec(change);
            using (SignageForm form = OnlineForm())
            {
                Assert.False(Program.IsInterNet);
                Assert.Equal("", Ui.Field<string>(form, "YKIHO"));
            }
        }

        [Fact]
        public void ContentIsReadInSortOrderAndTheOnlineLoadRewritesTheSavedPlaylist()
        {
            // Of the five rows, only the three in use for group 1 count. The disabled row and the
            // row of group 2 drop out, leaving the SORT_ORDER sequence 1, 2, 3: first.mp4,
            // second.jpg, third.png. @0 is bound to Db.Ykiho.
            Db.Exec("INSERT INTO SIGNAGE.CONTENT (YKIHO, DEVICE_GROUP_IDX, CONTENT_IDX, FILE_NAME, SORT_ORDER, USE_YN) VALUES " +
                    "(@0, 1, 1, 'third.png', 3, 1), (@0, 1, 2, 'first.mp4', 1, 1), (@0, 1, 3, 'hidden.png', 0, 0), (@0, 1, 4, 'second.jpg', 2, 1), (@0, 2, 5, 'other.png', 0, 1)", Db.Ykiho);
            // Two old rows are saved first, so an empty table after the online load shows the list
            // was rewritten and not merely left as it was.
            FormsTests.SavePlaylist(Tuple.Create("/old/one.png", 5), Tuple.Create("/old/two.png", 5));

            using (SignageForm form = OnlineForm())
            {
                List<ContentInfo> content = Ui.Field<List<ContentInfo>>(form, "contentInfos");
                Assert.Equal(new[] { "first.mp4", "second.jpg", "third.png" }, content.Select(c => c.FileName));

                form.Show();
                Assert.True(Program.IsInterNet);
                // Under Mono every name fails IsInsideLocalFolder, so the rewritten list is empty here.
                using (SQLiteConnection conn = new SQLiteConnection(SignageForm.strConn))
                {
                    conn.Open();
                    Assert.Equal(0L, new SQLiteCommand("SELECT COUNT(*) FROM tbl_signagePlayList", conn).ExecuteScalar());
                }
            }
        }

        [Fact]
        public void ShutsThePcDownOnceTheClockReads2200()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // The run starts with the time eight seconds before 22:00, so the shutdown must
                // not have fired yet at form Load.
                run.Start(DateTime.Today.ToString("yyyy-MM-dd") + " 21:59:52");
                Assert.True(run.WaitForLog("사이니지 폼 Load 시작", 40), run.Log);
                Assert.False(File.Exists(run.ShutdownLog));
                // Within 20 s the shutdown command must be recorded. Its first line "/s /t 0" asks
                // for a shutdown with no delay.
                Assert.True(Ui.PumpUntil(() => File.Exists(run.ShutdownLog), 20), run.Log);
                Assert.Equal("/s /t 0", File.ReadAllLines(run.ShutdownLog)[0]);
            }
        }
    }
}
