/*
 * Starts the signage kiosk. Main relaunches itself elevated when not run as administrator, clears
 * old backups and refuses to start a second copy. It then checks internet access before the update
 * check and the full-screen signage window. The shared IsInterNet flag links Main to WaitingPopup:
 * when the first check fails, the popup runs modally, retries and writes the flag, and Main reads
 * the flag again once the popup closes. The taskbar is hidden through user32 calls just before
 * SignageForm runs and is shown again after Application.Run returns.
 */
using ZalviVia.Common;
using ZalviVia.QR;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZalviVia
{
    internal static class Program
    {
        public const int SW_HIDE = 0; // 작업표시줄 숨기기
        public const int SW_SHOW = 5; // 작업표시줄 보이기

        /* Taskbar를 숨긴다. */
        public static void HideTaskbar()
        {
            // Shell_TrayWnd is the window class of the Windows taskbar; the handle is kept as an
            // Int32 to match the ShowWindow import.
            int hwnd = Program.FindWindow("Shell_TrayWnd", "");
            Program.ShowWindow(hwnd, Program.SW_HIDE);
        }
        /* Taskbar를 보여준다. */
        public static void ShowTaskbar()
        {
            int hwnd = Program.FindWindow("Shell_TrayWnd", "");
            Program.ShowWindow(hwnd, Program.SW_SHOW);
        }


        // 윈도우 작업표시줄 숨기기방법
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern Int32 FindWindow(String lpClassName, String lpWindowName);
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern Int32 ShowWindow(Int32 hwnd, Int32 command);
        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        public static extern bool IsWindowVisible(Int32 hWnd);

        [STAThread]
        static void Main(string[] args)
        {
            // A non-admin instance starts an elevated copy through the shell's runas verb and
            // exits. If the elevation prompt is declined, Process.Start throws and this instance
            // logs and exits, so the signage never runs without admin rights.
            if (!IsAdministrator())
            {
                try
                {
                    // process.exe 를 관리자권한으로 실행
                    ProcessStartInfo proc = new ProcessStartInfo
                    {
                        UseShellExecute = true,
                        FileName = Application.ExecutablePath,
                        WorkingDirectory = Environment.CurrentDirectory,
                        Verb = "runas"
                    };
                    Process.Start(proc);
                    return;
                }
                catch (Exception ex)
                {
                    // 관리자 권한이 없으면 return
                    LOG_FILE.LogWrite($"에러 : {ex.ToString()}");
                    return;
                }
            }

            LOG_FILE.LogWrite($"Main 시작");

            // 오래된 백업 파일 삭제
            SignageUpdate.DeleteOldBackupFiles();

            // 동일 프로세스 중복 실행 방지
            Process[] pcs = Process.GetProcessesByName("ZalviVia");
            // The count includes this process, so more than one means another instance named
            // ZalviVia is already running, and this one only logs and ends.
            if (pcs.Length > 1)
            {
                LOG_FILE.LogWrite($"중복 실행");
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // 인터넷 연결 확인
                LOG_FILE.LogWrite($"인터넷 연결 시작");
                // Blocks until one connectivity request completes. The result goes into the shared
                // flag that WaitingPopup also reads and updates.
                IsInterNet = IsInternetConnected().Result;
                if (IsInterNet == false)
                {
                    // 사이니지 실행은 하되, 인터넷 연결 확인할때까지 대기 팝업 노출
                    LOG_FILE.LogWrite($"인터넷 연결 실패 - 연결 대기 팝업 노출");
                    // Application.Run blocks until the popup closes itself, either after a check
                    // succeeds or after its retries run out; IsInterNet then holds the final
                    // answer.
                    Application.Run(new WaitingPopup());
                }

                bool isDownloadFtpFile = false;
                if (IsInterNet == true)
                {
                    LOG_FILE.LogWrite($"인터넷 연결 성공");
                    // 업데이트 체크
                    isDownloadFtpFile = SignageUpdate.CheckVersion();
                    // CheckVersion returning true ends Main without showing signage; false falls
                    // through to normal playback.
                    if (isDownloadFtpFile == false)
                    {
                        HideTaskbar();

                        Application.Run(new SignageForm());
                        ShowTaskbar();
                    }
                }
                else
                {
                    // Still offline after the popup's retries: signage runs with the playlist
                    // already present, and no update check is made.
                    LOG_FILE.LogWrite($"인터넷 연결대기 했는데도 연결 안되서 기존 플레이리스트 사이니지 실행");
                    HideTaskbar();

                    Application.Run(new SignageForm());
                    ShowTaskbar();
                }

            }
        }

        public static bool IsInterNet = false;
        /// <summary>
        /// The test fetches Microsoft's public connectivity-check file, which answers with exactly
        /// the text below when the connection is real.
        /// </summary>
        public const string NCSI_TEST_URL = @"http://www.msftncsi.com/ncsi.txt";
        public const string NCSI_TEST_RESULT = "Microsoft NCSI";

        /// <summary>
        /// Returns true only when the fetch succeeds and the body equals NCSI_TEST_RESULT exactly.
        /// A different body, such as a captive portal page, returns false. A failed request or any
        /// other exception is logged and also returns false.
        /// </summary>
        public static async Task<bool> IsInternetConnected()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string result = await httpClient.GetStringAsync(NCSI_TEST_URL);
                    if (result != NCSI_TEST_RESULT)
                    {
                        return false;
                    }
                }
            }
            catch (HttpRequestException httpRequestEx)
            {
                LOG_FILE.LogWrite($"인터넷 연결 에러(HttpRequestException) - : {httpRequestEx.Message}");
                return false;
            }
            catch (Exception ex)
            {
                LOG_FILE.LogWrite($"인터넷 연결 에러(Exception) - : {ex.Message}");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Checks whether the current Windows identity is in the built-in Administrators role; Main
        /// uses this to decide whether to relaunch itself.
        /// </summary>
        private static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            if (identity != null)
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            return false;
        }
    }
}
