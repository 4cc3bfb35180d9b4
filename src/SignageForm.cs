/*
 * Runs a full-screen player that fetches this PC's content list from a server, copies the
 * resulting playlist into a local SQLite table for starts without a network, and loops the files
 * through the Windows Media Player control. It also turns QR reader input from a serial port into
 * visit records in MySQL, and shuts the PC down at 22:00. The constructor identifies the PC by MAC
 * address in SetIP, configures database connections and starts downloads. SignageForm_Load then
 * builds PlayList either from the downloaded list or from SQLite, depending on Program.IsInterNet.
 * Playback runs on shared flags: the play-state handler and ImageDisplayTimer advance StartIndex
 * and set IsNextPlay, and NextPlayCheckTimer plays the entry StartIndex points to.
 * DataReceivedHandler buffers scans to a line end, then OnQRCodeScanned runs ChkExist, ChkRsrv and
 * INSERTAcpt or UPDATEAcpt, which pass data through the CUR_ fields and report through a popup on
 * the UI thread.
 */
using AxWMPLib;
using ZalviVia.Common;
using ZalviVia.Controller;
using ZalviVia.Model;
using ZalviVia.QR;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace ZalviVia
{
    public partial class SignageForm : Form
    {
        /// <summary>
        /// Playlist keyed by 1-based play order. Each value is a local file path and a play time in
        /// seconds joined by '∮', which GetFileInfo splits again. StartIndex and EndIndex refer to
        /// these keys.
        /// </summary>
        private SortedList<int, string> PlayList = new SortedList<int, string>();
        private SignageController m_SignageController;

        /// <summary>
        /// Local files are addressed by concatenating this folder with the content file name, so
        /// the trailing backslash is required. IsInsideLocalFolder checks names against this same
        /// folder.
        /// </summary>
        public const string LocalFolder = "C:\\signageData\\";
        /// <summary>
        /// Load takes the text after '=' to find the folder it must create before SQLite opens the
        /// file.
        /// </summary>
        public const string strConn = "Data Source=C:\\signagePlayer\\playList.db";

        /// <summary>
        /// Number of entries returned by the server. The download counts as finished when
        /// CompleteFileCount reaches this value.
        /// </summary>
        private int FileListCount = 0;

        /// <summary>
        /// Filled by GetYkihoAndDeviceGroupIdx from the device lookup by MAC address. YKIHO also
        /// goes into the download URL and into every QR query.
        /// </summary>
        private string YKIHO = string.Empty;
        private string DEVICE_GROUP_IDX = string.Empty;
        private string computerMac = string.Empty;

        /// <summary>
        /// Content list from SelectContent. ServerFileToLocalSave clears UseYn on entries it cannot
        /// use, and Load builds the playlist only from entries still in use.
        /// </summary>
        List<ContentInfo> contentInfos = new List<ContentInfo>();

        /// <summary>
        /// Host and path of the content service. ServerFileToLocalSave puts the scheme in front of
        /// it and the query after it.
        /// </summary>
        public static string MediaServerAddr = "api.signage-server.example/signage";

        /// <summary>
        /// StartIndex is the playlist key to play next and EndIndex is the last key. The play-state
        /// handler and the image branch wrap StartIndex from EndIndex back to 1.
        /// </summary>
        private int StartIndex = 0;
        private int EndIndex = 0;
        /// <summary>
        /// Request to move on. NextPlayCheckTimer checks it every second, clears it and plays
        /// StartIndex.
        /// </summary>
        private bool IsNextPlay = false;
        /// <summary>
        /// Counts every entry handled so far, whether it was downloaded, skipped, already on disk
        /// or failed. Both the download loop and the WebClient completion callback raise it.
        /// </summary>
        private int CompleteFileCount = 0;

        public SignageController SignageController { get => m_SignageController; private set => m_SignageController = value; }
        /// <summary>
        /// One-shot timer that keeps an image on screen for its play time. It is created here
        /// rather than in the designer, and its own Tick stops it.
        /// </summary>
        private Timer ImageDisplayTimer = new Timer();

        /// <summary>
        /// MediaPlay does nothing until this is set, either by Load or by DownloadCompleted.
        /// </summary>
        private bool playEnabled = false;

        // qr 코드 인식용 변수(QrScanTimer_Tick(), DataReceivedHandler())
        private string m_PortName = null;
        /// <summary>
        /// Serial port for the QR reader. QrSetting creates it only when the configured name is
        /// among the ports present; otherwise it stays null.
        /// </summary>
        private SerialPort m_Port;
        /// <summary>
        /// Port names found by the last QrSetting call.
        /// </summary>
        private string[] ports;
        private bool qrEnabled;
        /// <summary>
        /// The 25-character serial cut from the last accepted scan. ChkExist and ChkRsrv read it.
        /// </summary>
        private string CUR_QR = string.Empty;
        /// <summary>
        /// Reader text received so far whose CR or LF has not yet arrived.
        /// </summary>
        private string CUR_DATA = string.Empty;
        /// <summary>
        /// Customer found by ChkExist. INSERTAcpt, UPDATEAcpt, QrLog and the popup read these
        /// fields afterwards, so they hold whatever the most recent successful lookup stored.
        /// </summary>
        private string CUR_patno = string.Empty;
        private string CUR_patnm = string.Empty;
        private string CUR_mobile_no = string.Empty;

        public SignageForm()
        {
            QR.LOG_FILE.LogWrite("사이니지 폼 시작");
            this.InitializeComponent();
            this.SignageController = new SignageController();
            this.isQrPopupFormOpen = false;
            // The form is kept off the taskbar and the cursor is hidden. SignageForm_FormClosed
            // shows the cursor again.
            this.ShowInTaskbar = false;
            Cursor.Hide();


            // SetIP must run first. It fills YKIHO and DEVICE_GROUP_IDX, which SelectContent
            // needs, and it may clear IsInterNet. The download runs in the constructor so
            // contentInfos is filled before Load builds the playlist. Its progress goes through
            // Invoke, which needs the form's window, so that is created first.
            if (Program.IsInterNet)
            {
                SetIP();
                this.CreateHandle();
                ServerFileToLocalSave();
            }

            // 윈도우 미디어 플레이어 기본 환경설정 ============================
            axWindowsMediaPlayer1.uiMode = "none";            //미디어 플레이어 컨트롤 감추기{none:숨기기, mini:버튼 3개 }
            axWindowsMediaPlayer1.enableContextMenu = false;  //우측 버튼 클릭시 미디어 플레이어 기본 메뉴 감추기
            axWindowsMediaPlayer1.windowlessVideo = true;

            axWindowsMediaPlayer1.stretchToFit = true;        //화면 꽉차게 설정
            axWindowsMediaPlayer1.Width = axWindowsMediaPlayer1.Width;
            axWindowsMediaPlayer1.Height = axWindowsMediaPlayer1.Height;

            QR.LOG_FILE.QrLogWrite("QR 작업 시작");

            // Defaults are written only when the keys are absent, so edited config.ini values are
            // kept. QR scanning stays off unless QR_ENABLED is exactly "1".
            INI.WriteConfigIfNotExists("config", "Program_Setting", "QR_ENABLED", "0");
            INI.WriteConfigIfNotExists("config", "Program_Setting", "QR_COM", "COM2");
            string qrEnabled_value = INI.ReadConfig("config", "Program_Setting", "QR_ENABLED");
            qrEnabled = qrEnabled_value == "1";
            string getPortName = INI.ReadConfig("config", "Program_Setting", "QR_COM");
            if (qrEnabled)
            {
                // An empty port name is only logged. QrSetting then has no name to match and opens
                // no port.
                if (string.IsNullOrEmpty(getPortName))
                {
                    QR.LOG_FILE.QrLogWrite("에러 : 포트이름 설정 필요");
                }
                PortName = getPortName;
                QrSetting();
            }
            QR.LOG_FILE.QrLogWrite("QR 작업 종료. 사이니지 폼 생성자 종료");
        }

        public string PortName { get => m_PortName; private set => m_PortName = value; }

        public SerialPort Port { get => m_Port; private set => m_Port = value; }

        /// <summary>
        /// The constructor sets this to false. While it is true, DataReceivedHandler throws away
        /// incoming reader data instead of processing a scan.
        /// </summary>
        public bool isQrPopupFormOpen { get; set; }
#region Load, form event 함수
        /// <summary>
        /// 로컬DB(SQLite) 파일 없거나 테이블 없으면 생성, 기존 로컬DB(SQLite) playlist 테이블 삭제, 인터넷 연결시 파일 서버에서 가져와서 로컬DB(SQLite)에 insert, 인터넷 끊어질시 로컬DB(SQLite)에 있는 파일 읽어서 playlist배열에 넣어줌.
        /// LOG작성 확인완료
        /// </summary>
        private void SignageForm_Load(object sender, EventArgs e)
        {
            QR.LOG_FILE.LogWrite("사이니지 폼 Load 시작");
            try
            {
                // The online path rebuilds both the SQLite table and PlayList from contentInfos.
                // The offline path reads the list saved by the last online start. The
                // constructor's download steps may already have cleared Program.IsInterNet, and in
                // that case the saved list is used.
                if (Program.IsInterNet)
                {
                    //SQLite 파일 생성 위치 경로 확인
                    string Directory_Check = Path.GetDirectoryName(strConn.Substring(strConn.IndexOf('=') + 1));
                    if (!Directory.Exists(Directory_Check))
                    {
                        Directory.CreateDirectory(Directory_Check);
                    }

                    //신규 데이터 넣기 전 기존 데이터 삭제하기
                    using (SQLiteConnection Conn = new SQLiteConnection(strConn))
                    {
                        Conn.Open();

                        QR.LOG_FILE.LogWrite("tbl_signagePlayList 테이블 생성 시작");
                        string Sql = "CREATE TABLE IF NOT EXISTS tbl_signagePlayList (num INT, fileINfo VARCHAR(500), time INT)";
                        SQLiteCommand command = new SQLiteCommand(Sql, Conn);
                        command.ExecuteNonQuery();
                        QR.LOG_FILE.LogWrite("tbl_signagePlayList 테이블 생성 성공");

                        QR.LOG_FILE.LogWrite("기존 tbl_signagePlayList 테이블 삭제 시작");
                        // Every old row is removed so the table holds only the current content
                        // list. If a later insert throws, the outer catch ends Load and leaves a
                        // partial table.
                        string Sql2 = "DELETE FROM tbl_signagePlayList";
                        SQLiteCommand command2 = new SQLiteCommand(Sql2, Conn);
                        command2.ExecuteNonQuery();
                        QR.LOG_FILE.LogWrite("기존 tbl_signagePlayList 테이블 삭제 성공");
                        Conn.Close();
                    }

                    // Keys start at 1 and advance only for entries in use, so skipped entries
                    // leave no gap. For example, three entries with the second unused get keys 1
                    // and 2, and EndIndex becomes 2.
                    int playListKey = 1;
                    for (int i = 0; i < contentInfos.Count; i++)
                    {
                        //사용 여부 체크
                        if (contentInfos[i].UseYn)
                        {
                            string FileName = contentInfos[i].FileName;
                            string PlayTime = contentInfos[i].PlayTime;
                            string LocalFile = LocalFolder + FileName;
                            // In memory the path and play time are joined by '∮', but the table
                            // stores them in separate columns. The offline branch joins them again
                            // when it reads the rows.
                            PlayList.Add(playListKey, LocalFile + '∮' + PlayTime);
                            QR.LOG_FILE.LogWrite("플레이리스트" + playListKey.ToString() + " : " + FileName + '∮' + PlayTime);
                            //신규 셋팅
                            using (SQLiteConnection Conn = new SQLiteConnection(strConn))
                            {
                                Conn.Open();

                                QR.LOG_FILE.LogWrite(" tbl_signagePlayList 테이블 INSERT 시작 : " + FileName);
                                string Sql = "INSERT INTO tbl_signagePlayList (num, fileINfo, time) VALUES (@num, @fileInfo, @time)";
                                SQLiteCommand command = new SQLiteCommand(Sql, Conn);
                                command.Parameters.AddWithValue("@num", playListKey);
                                command.Parameters.AddWithValue("@fileInfo", LocalFile);
                                command.Parameters.AddWithValue("@time", PlayTime);
                                command.ExecuteNonQuery();
                                QR.LOG_FILE.LogWrite(" tbl_signagePlayList 테이블 INSERT 성공 : " + FileName);

                                Conn.Close();
                            }
                            playListKey++;
                        }
                    }
                    // playListKey is now one past the last key used. With no entries in use
                    // EndIndex is 0, and MediaPlay(1) then finds no key and only logs the error.
                    EndIndex = playListKey - 1;
                }
                else
                {
                    // 로컬에 있는 playlist 데이터 가져와서 배열에 넣어줌.
                    QR.LOG_FILE.LogWrite("인터넷 연결안되서 playList 가져오기 시작");
                    string playCNT = "";
                    string tmpI = "";
                    string getInfoTmp = "";
                    string getTimeTmp = "";

                    using (SQLiteConnection Conn = new SQLiteConnection(strConn))
                    {
                        Conn.Open();
                        // The row count becomes EndIndex, while the keys come from the num column,
                        // which the online branch writes as 1..n. If the table was never created,
                        // this query throws and the outer catch logs the error.
                        string Sql = "SELECT COUNT(num) AS playCNT FROM tbl_signagePlayList";
                        SQLiteCommand command = new SQLiteCommand(Sql, Conn);
                        SQLiteDataReader read = command.ExecuteReader();
                        while (read.Read())
                        {
                            playCNT = read[0].ToString();
                            QR.LOG_FILE.LogWrite("플레이 갯수 : " + playCNT);
                        }
                        read.Close();

                        string Sql2 = "SELECT num, fileINfo, time FROM tbl_signagePlayList";
                        SQLiteCommand command2 = new SQLiteCommand(Sql2, Conn);
                        SQLiteDataReader read2 = command2.ExecuteReader();
                        while (read2.Read())
                        {
                            tmpI = read2[0].ToString();
                            getInfoTmp = read2[1].ToString();
                            getTimeTmp = read2[2].ToString();
                            // Convert.ToInt32 throws on a non-numeric num and PlayList.Add throws
                            // on a duplicate one. Either case also ends in the outer catch.
                            PlayList.Add(Convert.ToInt32(tmpI), getInfoTmp + '∮' + getTimeTmp);
                            QR.LOG_FILE.LogWrite("플레이리스트" + tmpI + " : " + getInfoTmp + '∮' + getTimeTmp);
                        }
                        read2.Close();

                        Conn.Close();
                    }
                    EndIndex = Convert.ToInt32(playCNT);
                    QR.LOG_FILE.LogWrite("인터넷 연결안되서 playList 가져오기 종료");
                }
                // Load starts playback from key 1. Clearing IsNextPlay drops a request that
                // DownloadCompleted may have left during the constructor, so the next timer tick
                // does not play key 1 a second time.
                StartIndex = 1;
                playEnabled = true;
                IsNextPlay = false;
                MediaPlay(StartIndex);
            }
            catch (Exception ex)
            {
                QR.LOG_FILE.LogWrite("사이니지 폼 오류 : " + ex.ToString());
            }
            QR.LOG_FILE.LogWrite("사이니지 폼 Load 종료");
        }

        /// <summary>
        /// Returns 0 after storing YKIHO and DEVICE_GROUP_IDX for this PC's MAC address. It returns
        /// -1 when there is no controller, or passes on the controller's non-zero code; in those
        /// cases both fields keep their previous values. SetIP treats any non-zero result as
        /// offline.
        /// </summary>
        private int GetYkihoAndDeviceGroupIdx()
        {
            int retVal = 0;
            computerMac = ComputerMacAddress();

            YkihoAndDeviceGroupIdxInfo retDeviceInfo = new YkihoAndDeviceGroupIdxInfo();

            if (this.SignageController == null)
                return -1;

            if ((retVal = this.SignageController.SelectYkihoAndDeviceGroupIdx(computerMac, out retDeviceInfo)) != 0)
            {
                return retVal;
            }
            else
            {
                YKIHO = retDeviceInfo.Ykiho;
                DEVICE_GROUP_IDX = retDeviceInfo.DeviceGroupIdx;
                return retVal;
            }
        }

        /// <summary>
        /// Asks the server for this device's content, then for each entry either starts an
        /// asynchronous download, counts the entry as already present, or drops it by clearing
        /// UseYn. Every handled entry raises CompleteFileCount, and the entry that brings it to
        /// FileListCount calls DownloadCompleted, whether it is handled here or in
        /// WebClient_DownloadFileCompleted. A SelectContent error or any exception clears
        /// Program.IsInterNet, so Load falls back to the saved SQLite playlist. With an empty
        /// content list nothing is counted, and DownloadCompleted is not called from here.
        /// </summary>
        private void ServerFileToLocalSave()
        {
            QR.LOG_FILE.LogWrite("서버에서 컨텐츠 다운로드 시작");
            DirectoryInfo di = new DirectoryInfo(LocalFolder);
            if (di.Exists == false)
            {
                di.Create();
            }
            try
            {
                if (this.SignageController == null)
                    return;

                if (this.SignageController.SelectContent(YKIHO, DEVICE_GROUP_IDX, out contentInfos) != 0)
                {
                    QR.LOG_FILE.LogWrite("에러 : 컨텐츠 등록, 컨텐츠 사용여부 확인");
                    Program.IsInterNet = false;
                    return;
                }

                // The label is set directly instead of through Invoke because this runs on the
                // constructor's thread, which owns the form.
                DownloadCompletedCountLabel.Text = "다운로드 완료 : 0 (전체 : " + contentInfos.Count.ToString() +  " )";

                FileListCount = contentInfos.Count;

                string fileURL = string.Empty;
                string tmpURL = string.Empty;
                string LastUrl = string.Empty;
                string FileURL = string.Empty;
                for (int i = 0; i < contentInfos.Count; i++)
                {
                    // Names that resolve outside LocalFolder are dropped but still counted, so the
                    // completed total can still reach FileListCount.
                    if (!IsInsideLocalFolder(contentInfos[i].FileName))
                    {
                        // 저장 폴더 밖을 가리키는 파일명은 사용하지 않고 완료된수 증가
                        QR.LOG_FILE.LogWrite("에러 : 잘못된 컨텐츠 파일명 : " + contentInfos[i].FileName);
                        contentInfos[i].UseYn = false;
                        CompleteFileCount = CompleteFileCount + 1;
                        UpdateDownloadProcess(CompleteFileCount, FileListCount);
                        if (CompleteFileCount == FileListCount)
                        {
                            DownloadCompleted();
                        }
                        continue;
                    }

                    // The name is escaped once and reused in both the query URL and the final
                    // download URL.
                    string encodedFileName = Uri.EscapeDataString(contentInfos[i].FileName);
                    fileURL = "http://" + MediaServerAddr + "/?type=contents&ykiho=" + YKIHO + "&filename=" + encodedFileName;
                    QR.LOG_FILE.LogWrite("서버에서 컨텐츠 다운로드 주소 : " + fileURL);
                    // The service replies with a JSON ContentsUrl. A missing or empty value means
                    // the file cannot be fetched. A network error here also clears
                    // Program.IsInterNet, but the loop carries on.
                    tmpURL = GetContentFileUrl(fileURL);

                    if (!string.IsNullOrEmpty(tmpURL))
                    {
                        // Only the folder part of the returned URL is kept, and the escaped local
                        // name is appended to it. For example, a returned URL ending in
                        // "files/b.mp4" with the name "c d.mp4" gives a URL ending in
                        // "files/c%20d.mp4".
                        int lastTmpIdx = tmpURL.LastIndexOf('/') + 1;
                        LastUrl = tmpURL.Substring(0, lastTmpIdx);
                        FileURL = LastUrl + encodedFileName;
                    }

                    // A file already on disk is not downloaded again, even when the server
                    // supplies a URL; the else branch counts it as done.
                    FileInfo fi = new FileInfo(LocalFolder + contentInfos[i].FileName);
                    if (fi.Exists == false && !string.IsNullOrEmpty(tmpURL))
                    {
                        // The panel appears only when at least one download starts, and
                        // DownloadCompleted hides it again.
                        UpdateDownloadPanelVisibility(true); // 파일 다운로드 전에 패널을 표시

                        DownloadFileAsync(FileURL, contentInfos[i].FileName);
                    }
                    else if (fi.Exists == true && string.IsNullOrEmpty(tmpURL))
                    {
                        // 서버에서 파일을 가져오지 못했을시 다운로드 완료된수 증가
                        CompleteFileCount = CompleteFileCount + 1;
                        // A local copy with no server URL stays in the playlist, unlike the
                        // missing-file case handled below.
                        UpdateDownloadProcess(CompleteFileCount, FileListCount);
                        if (CompleteFileCount == FileListCount)
                        {
                            DownloadCompleted();
                        }
                    }
                    else
                    {
                        // 서버에서 파일을 가져오지 못했을시 다운로드 완료된수 증가
                        CompleteFileCount = CompleteFileCount + 1;
                        UpdateDownloadProcess(CompleteFileCount, FileListCount);
                        // This branch covers two cases: an existing file that has a URL, which is
                        // kept, and a missing file with no URL, which is dropped here.
                        if (string.IsNullOrEmpty(tmpURL))
                        {
                            contentInfos[i].UseYn = false;
                        }
                        if (CompleteFileCount == FileListCount)
                        {
                            DownloadCompleted();
                        }
                    }
                }
                QR.LOG_FILE.LogWrite("서버에서 컨텐츠 다운로드 종료");
            }
            catch (Exception ex)
            {
                // This catch also receives JSON parse failures from GetContentFileUrl. Entries not
                // yet reached stay uncounted.
                Program.IsInterNet = false;
                QR.LOG_FILE.LogWrite("에러 : ServerFileToLocalSave : " + ex.Message.Trim());
            }
        }

        // 파일명이 로컬 저장 폴더 안의 경로인지 확인
        private static bool IsInsideLocalFolder(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            try
            {
                // Three checks must all hold. The combined path must be longer than the folder, so
                // "." fails. It must start with the folder, so "..\x.mp4", which resolves to
                // "C:\x.mp4", fails. It must also equal plain concatenation, which is how the rest
                // of the class builds paths, so a rooted name such as "D:\x.mp4" fails. "a.mp4"
                // gives "C:\signageData\a.mp4" both ways and passes.
                string basePath = Path.GetFullPath(LocalFolder);
                string fullPath = Path.GetFullPath(Path.Combine(LocalFolder, fileName));
                string concatPath = Path.GetFullPath(LocalFolder + fileName);
                return fullPath.Length > basePath.Length
                    && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(fullPath, concatPath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // GetFullPath throws on invalid characters or path formats, and any such name
                // counts as outside.
                return false;
            }
        }

        // 다운로드 진행 상태를 업데이트하는 메서드
        public void UpdateDownloadProcess(int CompleteFileCount, int FileListCount)
        {
            // The percentage is truncated to an integer: 3 of 8 files gives 37.5, stored as 37.
            // Callers run only while at least one entry exists, so the total is never zero here.
            int progressPercentage = (int)(((double)CompleteFileCount / FileListCount) * 100);

            // UI 변경
            this.Invoke(new MethodInvoker(() =>
            {
                DownloadProgressBar.Value1 = progressPercentage;
                DownloadCompletedCountLabel.Text = string.Format("다운로드 완료 : {0} ", CompleteFileCount) + "(전체 : " + FileListCount.ToString() + " )";
            }));
        }

        // 다운로드 완료 시 호출할 메서드
        public void DownloadCompleted()
        {
            // Hiding the panel uncovers the player. Setting both flags makes the next
            // NextPlayCheckTimer tick call MediaPlay(StartIndex), so the entry that was current
            // during the download is started again now that every file has been counted.
            QR.LOG_FILE.LogWrite("서버 파일 다운로드 작업 완료");

            UpdateDownloadPanelVisibility(false);
            playEnabled = true;
            IsNextPlay = true;
        }

        /// <summary>
        /// Returns the ContentsUrl field of the JSON reply, or null when that field is absent.
        /// After a WebException it returns an empty string and clears Program.IsInterNet. An HTTP
        /// error status is logged through SignageUpdate.LogHttpErrors, and other failures are
        /// logged in full. Malformed JSON is not caught here and reaches the caller's catch.
        /// </summary>
        private string GetContentFileUrl(string url)
        {
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.Method = "GET";

                using (WebResponse httpResponse = httpRequest.GetResponse())
                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    string apiResponse = streamReader.ReadToEnd();

                    JObject fileJson = JObject.Parse(apiResponse);
                    return fileJson["ContentsUrl"]?.ToString();
                }
            }
            catch (WebException webEx)
            {
                HttpWebResponse httpResponse = webEx.Response as HttpWebResponse;

                if (httpResponse != null)
                {
                    SignageUpdate.LogHttpErrors(httpResponse, url, "컨텐츠 다운로드");
                }
                else
                {
                    QR.LOG_FILE.LogWrite("에러(컨텐츠 다운로드) : " + webEx.ToString());
                }
                Program.IsInterNet = false;
            }

            return string.Empty;
        }


        /// <summary>
        /// 재생목록에서 지정한 순번의 파일을 재생
        /// </summary>
        public void MediaPlay(int playlistindex)
        {
            if (playEnabled == true)
            {
                // Keys below 1 are ignored. A key missing from PlayList is logged by the catch
                // below, and next() and play() still run after it.
                if (playlistindex < 1)
                {
                    return;
                }
                axWindowsMediaPlayer1.settings.autoStart = true;

                try
                {
                    // The 'name' selector strips the '∮' play-time suffix and leaves the local
                    // path.
                    axWindowsMediaPlayer1.URL = GetFileInfo(PlayList[playlistindex], "name"); //실제 파일경로 넣어줌
                }
                catch (Exception ex)
                {
                    QR.LOG_FILE.LogWrite("에러 : " + ex.ToString());
                }

                // Media Play(다음)
                axWindowsMediaPlayer1.Ctlcontrols.next();
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
        }

        /// <summary>
        /// IsNextPlay가 false상태면 계속 체크(타이머1초), IsNextPlay가 true가 되면 재생중이던 미디어 중지후 다음 재생을 위해 MediaPlay(++StartIndex) 시작 
        /// </summary>
        private void NextPlayCheckTimer_Tick(object sender, EventArgs e)
        {
            // 정해진 시간 간격으로 다음 이미지 처리
            if (IsNextPlay)
            {
                // The flag is cleared before playing so each request is handled once. StartIndex
                // has already been advanced by the play-state handler or by the image branch.
                IsNextPlay = false; //넘어가라는 재생 구분값 IsNextPlay(true) 일때 미디어 재생
                MediaPlay(StartIndex); //재생목록 재생준비 StartIndex 값 변경 필요. ++
            }
        }

        /// <summary>
        /// 타이머 설정(6초 단위), 시간값이 22시 00분일때 종료
        /// shutdown /s /t 0 ( = shutdown /s)
        ///  /s  PC ⇒ 컴퓨터를 종료합니다.
        ///  /t 10 PC ⇒ 컴퓨터를 등록된 시간(sec) 후에 종료.(http://technet.microsoft.com/en-us/library/bb490710.aspx) 
        /// </summary>
        private void ShutDownTimer_Tick(object sender, EventArgs e)
        {
            // Hour and minute are compared as two-digit strings, so every 6-second tick within
            // 22:00 matches.
            DateTime nowTime = DateTime.Now;
            string nowHour = nowTime.ToString("HH");
            string nowMin = nowTime.ToString("mm");

            if (nowHour == "22" && nowMin == "00")
            {
                QR.LOG_FILE.LogWrite("시스템 종료");
                ComputerShutDown();
            }
        }

        /// <summary>
        /// pc ip확인
        /// </summary>
        public static string ComputerIP()
        {
            // Keeps the last IPv4 address in the host's list and skips IPv6 addresses. Returns an
            // empty string when there is none.
            string strRet = "";
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    strRet = ip.ToString();
                }
            }
            return strRet;
        }

        /// <summary>
        ///  mac 주소 확인
        /// </summary>
        public static string ComputerMacAddress()
        {
            string MacADDR = string.Empty;
            string ipadd = ComputerIP();

            // Only IP-enabled adapters are searched. An adapter matches when the first entry of
            // its IPAddress array equals the address from ComputerIP, and the first match that has
            // a MACAddress is returned. If nothing matches, the result is an empty string.
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled='TRUE'");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

            foreach (ManagementObject share in searcher.Get())
            {
                String[] addresses = (String[])share["IPAddress"];

                if (addresses[0] == ipadd)
                {
                    if (share["MACAddress"] != null)
                    {
                        MacADDR = share["MACAddress"].ToString();
                        break;
                    }
                }
            }

            return MacADDR;
        }
        #endregion

        /// <summary>
        /// 윈도우즈 미디어 플레이어의 플레이 상태가 바뀌면 체크한다.
        /// 최초 스타트시에는 value가 0이다.
        /// 종료시 value는 8
        /// </summary>
        private void WindowsMediaPlayer_PlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            // newState uses Windows Media Player play-state values, where 8 means media ended and
            // 3 means playing.
            int value = e.newState;

            // 다음 미디어 파일을 체크할 처리
            if (value == 8)
            {
                // Wraps the index: with EndIndex 3, StartIndex goes 1→2→3→1. A StartIndex outside
                // 1..EndIndex is left unchanged.
                if (StartIndex == EndIndex)
                {
                    StartIndex = 1;
                }
                else if (StartIndex >= 1 && StartIndex < EndIndex)
                {
                    StartIndex = StartIndex + 1;
                }

                // The next entry is started by NextPlayCheckTimer_Tick within a second, not from
                // inside this event.
                IsNextPlay = true; //NextPlayCheckTimer_Tick 넘어감
            }
            else if (value == 3)  // 재생
            {
                // Only images are handled here. Videos keep playing until they end and reach the
                // branch above.
                if (NextPlayCheckTimer.Enabled == true)
                {
                    string fileName = GetFileInfo(PlayList[StartIndex], "name");
                    string fileGubun = GetFileInfo(PlayList[StartIndex], "type");
                    // The play time is parsed for every entry that starts playing, so each stored
                    // time must be an integer. For images it must also be at least 1, because
                    // Timer.Interval rejects values below 1.
                    int fileTime = int.Parse(GetFileInfo(PlayList[StartIndex], "time"));

                    if (fileGubun == "I")
                    {
                        // Pausing holds the image on screen, and ImageDisplayTimer decides when to
                        // move on.
                        axWindowsMediaPlayer1.Ctlcontrols.pause();

                        // 설정한 시간만큼 이미지 재생
                        ImageDisplayTimer.Interval = fileTime * 1000;
                        // Removing the handler before adding it keeps exactly one subscription,
                        // however many images have played; removing a handler that is not attached
                        // does nothing.
                        ImageDisplayTimer.Tick -= new System.EventHandler(ImageDisplayTimer_Tick);
                        ImageDisplayTimer.Tick += new System.EventHandler(ImageDisplayTimer_Tick);

                        // StartIndex is advanced now, before the timer fires, so that
                        // NextPlayCheckTimer_Tick plays the following entry.
                        if (StartIndex == EndIndex)
                        {
                            StartIndex = 1;
                        }
                        else if (StartIndex >= 1 && StartIndex < EndIndex)
                        {
                            StartIndex = StartIndex + 1;
                        }

                        ImageDisplayTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 이미지 플레이 시간(주기)별 실행, 타이머 간격으로 다음 배열 실행(테스트완료)
        /// </summary>
        private void ImageDisplayTimer_Tick(object sender, EventArgs e)
        {
            // Stopping makes the timer one-shot. The next image sets its own interval again.
            IsNextPlay = true;
            ImageDisplayTimer.Stop();
        }

        /// <summary>
        /// player music 목록
        /// </summary>
        public static string GetFileInfo(string fileInfo, string gubun)
        {
            // Splits an entry of the form "path∮seconds". For "C:\signageData\a.jpg∮10", 'name'
            // gives the path, 'type' gives "I" and 'time' gives "10". The type comes from the
            // lower-cased extension: "M" for the listed video formats, "I" for the listed image
            // formats, and empty otherwise. An unknown selector also returns empty, and 'time'
            // throws IndexOutOfRangeException when the entry has no '∮'.
            string rtnVal = "";
            string[] fileInfoTmp = fileInfo.Split('∮');

            if (gubun == "name")
            {
                rtnVal = fileInfoTmp[0];
            }
            else if (gubun == "type")
            {
                string ext = Path.GetExtension(fileInfoTmp[0]).ToLower();
                if (ext == ".mp4" || ext == ".avi" || ext == ".mkv" || ext == ".mov" || ext == ".flv" || ext == ".wmv")
                {
                    rtnVal = "M";
                }
                else if (ext == ".bmp" || ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif")
                {
                    rtnVal = "I";
                }
            }
            else if (gubun == "time")
            {
                rtnVal = fileInfoTmp[1];
            }
            return rtnVal;
        }

        /// <summary>
        /// 컴퓨터 종료
        /// </summary>
        public void ComputerShutDown()
        {
            Process.Start("shutdown", "/s /t 0");
        }

        #region 함수
        // 다운로드 받고 나서, 다운로드 진행 상태 감시할 수 있는 비동기 함수
        private void DownloadFileAsync(string fileURL, string fileName)
        {
            // Uses a new WebClient for each file, so several downloads can run at once. The call
            // returns immediately, and WebClient_DownloadFileCompleted counts the file when it
            // ends. Path.Combine here produces the same path as the concatenation used elsewhere,
            // which IsInsideLocalFolder has already verified.
            WebClient client = new WebClient(); // 지정한 url에 data를 업로드나 다운로드 하기 위한 클래스
            client.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            client.DownloadFileAsync(new Uri(fileURL), Path.Combine(LocalFolder, fileName)); // Path.Combine : 경로조합                
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The file is counted on success, error and cancellation alike, so the total still
            // reaches FileListCount when a download fails; an error is only logged, through
            // Invoke.
            CompleteFileCount = CompleteFileCount + 1;
            UpdateDownloadProcess(CompleteFileCount, FileListCount); // 진행 상황 업데이트
            if (e.Error != null)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    QR.LOG_FILE.LogWrite("에러(파일 다운로드 완료 오류) : " + e.Error.Message);
                }));
            }
            if (CompleteFileCount == FileListCount)
            {
                DownloadCompleted();
            }
        }

        /// <summary>
        /// Marshals through Invoke so the constructor and the download callbacks can both call it.
        /// </summary>
        private void UpdateDownloadPanelVisibility(bool isVisible)
        {
            this.Invoke(new MethodInvoker(() => {
                this.DownLoadPanel.Visible = isVisible;
            }));
        }

        #endregion
        #region QR함수 시작
        private void QrScanTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 포트에 뭔가 연결되어 있을시에 파싱하고 체크후 QR코드인식함수로 넘김<br></br>
        /// PortName -> INI파일에 지정해놓은 포트이름
        /// </summary>
        public void QrSetting()
        {
            QR.LOG_FILE.QrLogWrite("QrSetting 시작");
            QR.LOG_FILE.QrLogWrite("YKIHO : " + YKIHO);
            ports = SerialPort.GetPortNames();

            // A port is created only when PortName equals one of the names from
            // SerialPort.GetPortNames(). Otherwise Port stays null, and the form runs without
            // scanning.
            if (!string.IsNullOrEmpty(PortName))
            {
                for (int i = 0; i < ports.Length; i++)
                {
                    if (ports[i] == PortName)
                    {
                        Port = new SerialPort(PortName)
                        {
                            BaudRate = 9600,
                            Parity = Parity.None,
                            StopBits = StopBits.One,
                            DataBits = 8,
                            Handshake = Handshake.None
                        };
                        //포트에 데이터가 들어오면 받을 메서드 이벤트등록 해서 실행
                        if (Port != null)
                        {
                            Port.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
                        }
                        break;
                    }
                }
                if (Port != null && !Port.IsOpen)
                {
                    try
                    {
                        Port.Open();
                        //이전 포트에 있던 데이터(쓰레기 데이터) 삭제함.
                        Port.ReadExisting();
                    }
                    catch (Exception ex)
                    {
                        // 다른 프로그램이 포트를 쓰고 있는 등 열 수 없으면 QR 없이 사이니지만 실행
                        QR.LOG_FILE.QrLogWrite("에러 : 포트 열기 실패 : " + ex.ToString());
                    }
                }
            }
            QR.LOG_FILE.QrLogWrite("QR QrSetting 종료");
        }

        /// <summary>
        /// 포트 DataReceived 이벤트 함수
        ///  isQrPopupFormOpen(bool) -> 이벤트가 연달아 실행하기 때문에 1시간 예약 되어있으면  1시간후 실행 하는 현상 발생하여 문제가 생김<br></br>
        /// 지정해 지는 조건 -> OnQRCodeScanned 명령으로 넘김
        /// </summary>
        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a worker thread, so every UI update reached from
            // here goes through showQrPopup's Invoke.
            QR.LOG_FILE.QrLogWrite("DataReceivedHandler 이벤트 시작");
            SerialPort sp = null;
            string data = string.Empty;

            if (sender is SerialPort)
            {
                sp = (SerialPort)sender;
            }
            if (sp != null)
            {
                //기본정보팝업창 보는중이면 실행하지 않고 넘어감.
                if (this.isQrPopupFormOpen == false)
                {
                    // A scan can arrive in several pieces, which are joined until its line end.
                    CUR_DATA += sp.ReadExisting();
                    // A scan counts as complete once any CR or LF has arrived. The whole buffer,
                    // line end included, goes to OnQRCodeScanned; for example, "motion_" plus 18
                    // characters plus CR gives 26 characters.
                    if (CUR_DATA.IndexOfAny(new[] { '\r', '\n' }) >= 0)
                    {
                        data = CUR_DATA;
                        CUR_DATA = string.Empty;
                        OnQRCodeScanned(data);
                    }
                }
                else
                {
                    // Input that arrives while a popup is open is discarded rather than buffered.
                    // CUR_DATA keeps any unfinished text received before the popup opened.
                    sp.ReadExisting();
                }
            }
            QR.LOG_FILE.QrLogWrite("DataReceivedHandler 이벤트 종료");
        }

        /// <summary>
        /// QR 읽은후 로그관련 화인 지정 조건에 알맞은지 확인(재접수&일반 2개) : ChkExist(), ChkRsrv() <br></br>
        /// INSERTAcpt() -> UPDATEAcpt : insert&update 2개 <br></br>
        /// isQrPopupFormOpen -> 로그인창 1개 만 나오게 하기 위해 사용 <br></br>
        /// QrPopupForm -> 해당 팝업창 으로 데이터 넘김
        /// </summary>
        /// <param name="data">포트에서 읽은 QR 데이터</param>
        private void OnQRCodeScanned(string data)
        {
            //serialnumber 포멧이 "motion_+번호"여서 motion_여부를 따짐
            int idx = data.IndexOf("motion_");
            QR.LOG_FILE.QrLogWrite("data : " + data);
            // Accepts only data that starts with "motion_" and is longer than 24 characters. idx
            // is then 0, and the first 25 characters become the serial, which drops the line end.
            // For example, a 25-character serial followed by CR LF (27 characters) yields the
            // serial alone.
            if (data.Length > 24 && data.StartsWith("motion_"))
            {
                CUR_QR = data.Substring(idx, 25);
                QR.LOG_FILE.QrLogWrite(CUR_QR);
            }
            else
            {
                // Rejected input gets the FAIL popup, and no database query runs.
                QR.LOG_FILE.QrLogWrite("에러 : " + CUR_QR);
                showQrPopup("FAIL");
                return;
            }

            // [ChkExist] 2. QR 정보 확인(QR_INFO 테이블 내 일치하는 정보 있는지 확인)
            if (this.ChkExist() == false)
            {
                // ChkExist has already shown FAIL or REPETITION, so no further popup is shown
                // here.
                return;
            }

            // [ChkRsrv] 3. 예약 여부 확인
            if (this.ChkRsrv() == false)
            {
                // [INSERTAcpt] 예약 없으면 수진자 신규(예약) 등록
                if (this.INSERTAcpt() == false)
                {
                    // With no reservation for today a new visit row is inserted; with one, the
                    // earliest of today's reserved rows is updated. Each outcome shows SUCCESS or
                    // FAIL.
                    this.showQrPopup("FAIL");
                }
                else
                {
                    this.showQrPopup("SUCCESS");
                }
            }
            else
            {
                // [UPDATEAcpt] 예약 있으면 UPDATE
                if (this.UPDATEAcpt() == false)
                {
                    this.showQrPopup("FAIL");
                }
                else
                {
                    this.showQrPopup("SUCCESS");
                }
            }
        }

        /// <summary>
        /// QrPopupForm 팝업창 띄워짐, 상태 전달
        /// </summary>
        /// <param name="state">상태 전달</param>
        private void showQrPopup(string state)
        {
            // Called from the serial worker thread. Invoke re-enters this method on the UI thread,
            // where the popup is created and shown without blocking. The popup gets the name and
            // mobile number stored by the last successful ChkExist lookup.
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Action(() => showQrPopup(state)));
            }
            else
            {
                QrPopupForm popup = new QrPopupForm(state, this.CUR_patnm, this.CUR_mobile_no, this);
                popup.Show();
            }
        }

        /// <summary>
        /// SignageDB(INI config.ini SIGNAGE_DB_IP, 기본 203.0.113.10, SIGNAGE), DB정보 가져오기 GetMasterDB("", YKIHO) : defRtn이 null이 아닐 시 마지막에 있는 데이터가져오기 대문에 null해서 YKIHO가져오는 형태
        /// </summary>
        private void SetIP()
        {
            QR.LOG_FILE.LogWrite("SetIP 시작");
            
            // 사이니지 DB(QR정보, 정보) 위치정보 넘겨줌.
            QR.LOG_FILE.LogWrite("SignageDB 연결 시작");
            // The default address is written only when the key is absent. The SignageDB connection
            // is then configured from config.ini plus fixed account, schema and port settings.
            INI.WriteConfigIfNotExists("config", "Program_Setting", "SIGNAGE_DB_IP", "203.0.113.10");
            DBContactor.SetIP(DBContactor.DBName.SignageDB, INI.ReadConfig("config", "Program_Setting", "SIGNAGE_DB_IP"));
            DBContactor.SetID(DBContactor.DBName.SignageDB, "DB_USER_PLACEHOLDER");
            DBContactor.SetPassword(DBContactor.DBName.SignageDB, "DB_PASSWORD_PLACEHOLDER");
            DBContactor.SetName(DBContactor.DBName.SignageDB, "SIGNAGE");
            DBContactor.SetPort(DBContactor.DBName.SignageDB, 3306);
            DBContactor.SetDBInformation(DBContactor.DBName.SignageDB);
            QR.LOG_FILE.LogWrite("SignageDB 연결 성공");

            QR.LOG_FILE.LogWrite("MacAddress로 Ykiho, DeviceGroupIdx Get시작");
            // A failed lookup marks the PC offline, so Load reads the saved playlist. In that case
            // this method leaves the chart and QR connections unset.
            if (GetYkihoAndDeviceGroupIdx() != 0)
            {
                Program.IsInterNet = false;
                return;
            }
            QR.LOG_FILE.LogWrite("MacAddress로 Ykiho, DeviceGroupIdx Get성공");

            // 테이블에서 확인한 ykiho와 연결된 ykiho의 DB(정보) 위치정보 넘겨줌.
            if (!string.IsNullOrEmpty(YKIHO))
            {
                string defRtn = "";
                // The master list for YKIHO is read row by row. ITEM 0 configures ChartDB and ITEM
                // 2 configures QRDB; other values are ignored, and a later row with the same ITEM
                // overwrites an earlier one.
                cMasterList rtnList = cMasterData.GetMasterDB(defRtn, YKIHO);

                if (rtnList.Count > 0)
                {
                    for (int i = 0; i < rtnList.Count; i++)
                    {
                        if (rtnList[i].ITEM == 0)
                        {
                            DBContactor.SetIP(DBContactor.DBName.ChartDB, rtnList[i].IP);
                            DBContactor.SetID(DBContactor.DBName.ChartDB, rtnList[i].ID);
                            DBContactor.SetPassword(DBContactor.DBName.ChartDB, rtnList[i].PASSWORD);
                            DBContactor.SetName(DBContactor.DBName.ChartDB, rtnList[i].NAME);
                            DBContactor.SetPort(DBContactor.DBName.ChartDB, rtnList[i].PORT);
                            DBContactor.SetDBInformation(DBContactor.DBName.ChartDB);
                        }
                        else if (rtnList[i].ITEM == 2)
                        {
                            DBContactor.SetIP(DBContactor.DBName.QRDB, rtnList[i].IP);
                            DBContactor.SetID(DBContactor.DBName.QRDB, rtnList[i].ID);
                            DBContactor.SetPassword(DBContactor.DBName.QRDB, rtnList[i].PASSWORD);
                            DBContactor.SetName(DBContactor.DBName.QRDB, rtnList[i].NAME);
                            DBContactor.SetPort(DBContactor.DBName.QRDB, rtnList[i].PORT);
                            DBContactor.SetDBInformation(DBContactor.DBName.QRDB);
                        }
                    }
                    QR.LOG_FILE.LogWrite("SetIP 완료");
                }
            }
        }

        /// <summary>
        /// <br>2. QR 정보 확인(QR_INFO 테이블 내 일치하는 정보 있는지 확인 </br>
        /// -> 일치하는 QR정보 있으면
        /// (PTNT_INFO 테이블 내 해당 요양기관에 유효한 고객인지 확인)
        /// (오늘날짜 10분 안에 접수된 건이 있으면 REPETITION)
        /// </summary>
        private bool ChkExist()
        {
            QR.LOG_FILE.QrLogWrite("ChkExist 시작");
            // Runs three checks, each of which shows a popup when it fails. The serial must exist
            // in QR_INFO for this YKIHO. The QR record's name and mobile number must match a
            // PTNT_INFO customer. The customer must have no acceptance today within the last ten
            // minutes.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT YKIHO, PAT_NM, MOBILE_NO");
            sb.AppendLine("  FROM QR_INFO");
            sb.AppendLine(" WHERE YKIHO = '" + YKIHO + "'");
            sb.AppendLine("   AND SERIAL_NO = '" + MySqlHelper.EscapeString(CUR_QR) + "'");
            DataTable dt = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_QR);
            if (dt.Rows.Count > 0)
            {
                QR.LOG_FILE.QrLogWrite("QR QR_INFO 확인완료 SERIAL_NO: " + CUR_QR);
                sb.Clear();
                sb.AppendLine("/* query ID : QR 존재 및 고객 확인 */");
                sb.AppendLine("SELECT YKIHO, PAT_NO, PAT_NM, MOBILE_NO");
                sb.AppendLine("  FROM PTNT_INFO");
                sb.AppendLine(" WHERE YKIHO = '" + YKIHO + "'");
                sb.AppendLine($"   AND PAT_NM = '{MySqlHelper.EscapeString(dt.Rows[0]["PAT_NM"].ToString())}'");
                // Hyphens are removed from the stored mobile numbers before comparison, while the
                // QR record's number is compared exactly as stored.
                sb.AppendLine($"   AND REPLACE(MOBILE_NO, '-', '') = '{MySqlHelper.EscapeString(dt.Rows[0]["MOBILE_NO"].ToString())}'");
                DataTable dt2 = new DataTable();
                dt2 = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
                if (dt2.Rows.Count < 1)
                {
                    QR.LOG_FILE.QrLogWrite($"QR PTNT_INFO 확인실패.. PAT_NM : {dt.Rows[0]["PAT_NM"]}, MOBILE_NO : {dt.Rows[0]["MOBILE_NO"]}");
                    showQrPopup("FAIL");
                    //QR 존재하지 않는 고객입니다. 출력
                    return false;
                }
                QR.LOG_FILE.QrLogWrite($"QR PTNT_INFO 확인완료.. PAT_NM : {dt.Rows[0]["PAT_NM"]}, MOBILE_NO : {dt.Rows[0]["MOBILE_NO"]}");
                // The first matching customer becomes the current one for the acceptance and
                // logging steps that follow.
                CUR_patno = dt2.Rows[0]["PAT_NO"].ToString();
                CUR_patnm = dt2.Rows[0]["PAT_NM"].ToString();
                CUR_mobile_no = dt2.Rows[0]["MOBILE_NO"].ToString();

                sb.Clear();
                sb.AppendLine("/* query ID : 오늘날짜 접수중 10분전 데이터 조회시 있을경우 접수안함 */");
                sb.AppendLine("SELECT a.YKIHO, a.PAT_NO, a.PAT_NM, a.MOBILE_NO, ACPT_DD, ACPT_TM");
                sb.AppendLine("  FROM PTNT_INFO a");
                sb.AppendLine("       INNER JOIN PTNT_DETL b ON b.YKIHO = a.YKIHO AND b.PAT_NO = a.PAT_NO");
                sb.AppendLine(" WHERE a.YKIHO = '" + YKIHO + "'");
                sb.AppendLine($"   AND a.PAT_NM = '{MySqlHelper.EscapeString(dt.Rows[0]["PAT_NM"].ToString())}'");
                sb.AppendLine($"   AND REPLACE(a.MOBILE_NO, '-', '') = '{MySqlHelper.EscapeString(dt.Rows[0]["MOBILE_NO"].ToString())}'");
                sb.AppendLine("   AND b.ACPT_DD = DATE_FORMAT(NOW(), '%Y%m%d')");
                // ACPT_TM is stored as "HHmm" text, so this is a comparison of four-digit strings.
                // At 14:25 the bound is '1415', and an acceptance at '1416' counts as a repeat.
                sb.AppendLine("   AND b.ACPT_TM > DATE_FORMAT(DATE_ADD(NOW(), INTERVAL -10 MINUTE), '%H%i')");
                DataTable dt3 = new DataTable();
                dt3 = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
                if (dt3.Rows.Count > 0)
                {
                    QR.LOG_FILE.QrLogWrite($"QR 10분안에 재접수건으로 확인되어 접수X. PAT_NM : {dt.Rows[0]["PAT_NM"]}, MOBILE_NO : {dt.Rows[0]["MOBILE_NO"]}");
                    showQrPopup("REPETITION");
                    return false;
                }
            }
            else
            {
                QR.LOG_FILE.QrLogWrite("QR QR_INFO 확인실패.. SERIAL_NO: " + CUR_QR);
                showQrPopup("FAIL");
                //QR 존재하지 않는 고객입니다. 출력
                return false;
            }
            QR.LOG_FILE.QrLogWrite("ChkExist 종료");
            return true;
        }

        /// <summary>
        /// 예약테이블에서 yki, pat_no 확인
        /// </summary>
        private bool ChkRsrv()
        {
            QR.LOG_FILE.QrLogWrite("ChkRsrv 시작");
            // Repeats ChkExist's QR_INFO lookup, then looks for a reservation dated today that is
            // still in state 'A'. Returns true only when one exists, and unlike ChkExist it shows
            // no popup.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT YKIHO, PAT_NM, MOBILE_NO");
            sb.AppendLine("  FROM QR_INFO");
            sb.AppendLine(" WHERE YKIHO = '" + YKIHO + "'");
            sb.AppendLine("   AND SERIAL_NO = '" + MySqlHelper.EscapeString(CUR_QR) + "'");
            DataTable dt = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_QR);
            if (dt.Rows.Count > 0)
            {
                sb.Clear();
                sb.AppendLine("/* query ID : 고객 예약 확인 */");
                sb.AppendLine("SELECT a.YKIHO, a.PAT_NO, a.PAT_NM, a.MOBILE_NO");
                sb.AppendLine("  FROM PTNT_INFO a");
                sb.AppendLine("       INNER JOIN PTNT_DETL b ON b.YKIHO = a.YKIHO AND b.PAT_NO = a.PAT_NO");
                sb.AppendLine(" WHERE a.YKIHO = '" + YKIHO + "'");
                sb.AppendLine($"   AND a.PAT_NM = '{MySqlHelper.EscapeString(dt.Rows[0]["PAT_NM"].ToString())}'");
                sb.AppendLine($"   AND REPLACE(a.MOBILE_NO, '-', '') = '{MySqlHelper.EscapeString(dt.Rows[0]["MOBILE_NO"].ToString())}'");
                sb.AppendLine("   AND b.RSRV_DD = '" + DateTime.Now.ToString("yyyyMMdd") + "'");
                sb.AppendLine("   AND PRGR_STAT_CD = 'A'");
                DataTable dt2 = new DataTable();
                dt2 = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
                if (dt2.Rows.Count < 1)//예약 없을 때
                {
                    return false;
                }

            }
            else
            {                
                return false;
            }
            QR.LOG_FILE.QrLogWrite("ChkRsrv 종료");
            return true; 
        }

        /// <summary>
        /// <br></br>DIAG_TP_CD(진단유형코드) - 체험(C01), 일반(C02)
        /// <br></br>VIST_SN(방문일련번호).<br></br>INSERT INTO PTNT_DETL (YKIHO, PAT_NO, VIST_SN, VIST_AGE, PRGR_STAT_CD, ACPT_DD, ACPT_TM, DIAG_TP_CD, FRST_REG_ID, FRST_REG_DT, LAST_MOD_ID, LAST_MOD_DT, STATUS_BOARD_CD, STATUS_TIME)
        /// <br></br>주의 -> Query String문법 틀리면 INSERT되지 않음 + FRST_REG_ID 제대로 잘 들어가는지 확인할것
        /// LOG작성 확인완료
        /// </summary>
        private bool INSERTAcpt()
        {
            QR.LOG_FILE.QrLogWrite("INSERTAcpt 시작");
            string CDC_VAL = "C01";
            // GetVistsn returns the next visit serial as five digits. "00001" means a first visit
            // and selects DIAG_TP_CD C01; any other value selects C02.
            string vistsn = this.GetVistsn();
            int vist_age = 0;

            if (!vistsn.Equals("00001"))
            {
                CDC_VAL = "C02";
            }

            //VIST_AGE 추가
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT GET_USERAGE(PAT_JNO2) AS VIST_AGE");
            sb.AppendLine("  FROM PTNT_INFO");
            sb.AppendLine(" WHERE YKIHO = '" + YKIHO + "'");
            sb.AppendLine("   AND PAT_NO = '" + CUR_patno + "'");
            DataTable dt = new DataTable();
            // GET_USERAGE derives the age from PAT_JNO2. When no customer row comes back, nothing
            // is inserted and the lookup query is logged instead.
            dt = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
            if (dt.Rows.Count > 0)
            {
                vist_age = Convert.ToInt32(dt.Rows[0]["VIST_AGE"]);
            }
            else
            {
                this.QrLog(sb.ToString());
                return false;
            }

            sb.Clear();
            sb.AppendLine("INSERT INTO PTNT_DETL (");
            sb.AppendLine("       YKIHO");
            sb.AppendLine("     , PAT_NO");
            sb.AppendLine("     , VIST_SN");
            sb.AppendLine("     , VIST_AGE");
            sb.AppendLine("     , PRGR_STAT_CD");
            sb.AppendLine("     , ACPT_DD");
            sb.AppendLine("     , ACPT_TM");
            sb.AppendLine("     , DIAG_TP_CD");
            sb.AppendLine("     , FRST_REG_ID");
            sb.AppendLine("     , FRST_REG_DT");
            sb.AppendLine("     , LAST_MOD_ID");
            sb.AppendLine("     , LAST_MOD_DT");
            sb.AppendLine("     , STATUS_BOARD_CD");
            sb.AppendLine("     , STATUS_TIME");
            sb.AppendLine("     ) VALUES (");
            sb.AppendLine("       '" + YKIHO + "'");
            sb.AppendLine("     , '" + CUR_patno + "'");
            sb.AppendLine("     , '" + vistsn + "'");
            sb.AppendLine($"     , '{vist_age}'");
            sb.AppendLine("     , 'B'");
            sb.AppendLine("     , '" + DateTime.Now.ToString("yyyyMMdd") + "'");
            // The "HHmm" format matches what ChkExist compares against in its ten-minute repeat
            // check.
            sb.AppendLine("     , '" + DateTime.Now.ToString("HHmm") + "'");
            sb.AppendLine("     , '" + CDC_VAL + "'");
            sb.AppendLine("     , 'QR'");
            sb.AppendLine("     , NOW()");
            sb.AppendLine("     , 'QR'");
            sb.AppendLine("     , NOW()");
            sb.AppendLine("     , 'A'");
            sb.AppendLine("     , NOW()");
            sb.AppendLine("     )");
            // Success means at least one row was affected. The statement is written to
            // QR_CATCH_LOG in both cases.
            int rslt = DBConnect.execSQLRsltCnt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
            if (rslt < 1)
            {
                this.QrLog(sb.ToString());
                return false;
            }
            else
            {
                this.QrLog(sb.ToString());
            }
            QR.LOG_FILE.QrLogWrite("INSERTAcpt 종료");
            return true;
        }

        /// <summary>
        /// <br></br>INSERTAcpt랑 동일
        /// </summary>
        private bool UPDATEAcpt()
        {
            QR.LOG_FILE.QrLogWrite("UPDATEAcpt 시작");
            string CDC_VAL = "C01";
            // Here the serial is the highest existing one, not the next one. With no visits MAX is
            // NULL, which becomes an empty string and therefore selects C02.
            string vistsn = this.GetVistsn_Max();

            if (!vistsn.Equals("00001"))
            {
                CDC_VAL = "C02";
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("/* query ID : 고객 접수 update */");
            sb.AppendLine("UPDATE PTNT_DETL a SET");
            // Moves the reservation from state A to state B and stamps the acceptance date, time
            // and status board fields, the same fields INSERTAcpt fills.
            sb.AppendLine("       PRGR_STAT_CD = 'B'");
            sb.AppendLine("     , ACPT_DD = '" + DateTime.Now.ToString("yyyyMMdd") + "'");
            sb.AppendLine("     , ACPT_TM = '" + DateTime.Now.ToString("HHmm") + "'");
            sb.AppendLine("     , DIAG_TP_CD = '" + CDC_VAL + "'");
            sb.AppendLine("     , STATUS_BOARD_CD = 'A'");
            sb.AppendLine("     , STATUS_TIME = NOW()");
            sb.AppendLine("     , LAST_MOD_ID = 'QR'");
            sb.AppendLine("     , LAST_MOD_DT =  NOW() " );// 값 수정일시
            sb.AppendLine(" WHERE YKIHO = '" + YKIHO + "'");
            sb.AppendLine("   AND PAT_NO = '" + CUR_patno + "'");
            sb.AppendLine("   AND RSRV_DD = '" + DateTime.Now.ToString("yyyyMMdd") + "'");
            sb.AppendLine("   AND PRGR_STAT_CD = 'A'");
            // MySQL rejects a subquery on the table being updated, so the MIN(RSRV_TM) lookup is
            // wrapped in a derived table. Only rows at today's earliest state-A reservation time
            // are changed, and all rows sharing that time are changed together.
            sb.AppendLine("   AND RSRV_TM = (SELECT *");
            sb.AppendLine("                    FROM (");
            sb.AppendLine("                          SELECT MIN(RSRV_TM)");
            sb.AppendLine("                            FROM PTNT_DETL");
            sb.AppendLine("                           WHERE YKIHO = '" + YKIHO + "'");
            sb.AppendLine("                             AND PAT_NO = '" + CUR_patno + "'");
            sb.AppendLine("                             AND RSRV_DD = '" + DateTime.Now.ToString("yyyyMMdd") + "'");
            sb.AppendLine("                             AND PRGR_STAT_CD = 'A') a)");
            int rslt = DBConnect.execSQLRsltCnt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
            if(rslt < 1)
            {
                this.QrLog(sb.ToString());
                return false;
            }
            else
            {
                this.QrLog(sb.ToString());
            }
            QR.LOG_FILE.QrLogWrite("UPDATEAcpt 종료");
            return true;
        }

        /// <summary>
        /// <br></br>PAT_NO의 VIST_SN의 MAX값을구해서 +1을 함.
        /// </summary>
        private string GetVistsn()
        {
            StringBuilder sb = new StringBuilder();
            // Takes MAX+1 and left-pads it with zeros to five characters: no visits gives "00001",
            // and a highest serial of 7 gives "00008". An aggregate without GROUP BY returns one
            // row, so Rows[0] is present when the query succeeds.
            sb.AppendLine("SELECT LPAD(IFNULL(MAX(VIST_SN) + 1, 1), 5, 0)");
            sb.AppendLine("  FROM PTNT_DETL");
            sb.AppendLine(" WHERE YKIHO = '" + YKIHO + "'");
            sb.AppendLine("   AND PAT_NO = '" + CUR_patno + "'");
            DataTable dt = new DataTable();
            dt = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
            return dt.Rows[0][0].ToString();
        }

        /// <summary>
        /// <br></br>해당 VIST_SN의 MAX값을 구함.
        /// </summary>
        private string GetVistsn_Max()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT MAX(VIST_SN) AS MAX");
            sb.AppendLine("  FROM PTNT_DETL");
            sb.AppendLine(" WHERE YKIHO = '" + YKIHO + "'");
            sb.AppendLine("   AND PAT_NO = '" + CUR_patno + "'");
            DataTable dt = new DataTable();
            dt = DBConnect.getSQLRslt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
            // An aggregate returns one row even for a customer with no visits; its value is then
            // DBNull, and ToString gives an empty string.
            return dt.Rows[0][0].ToString();
        }

        /// <summary>
        /// <br></br>실행한 쿼리를 QR_CATCH_LOG 테이블에 기록
        /// </summary>
        private void QrLog(string query, [CallerMemberName] string name = "", [CallerLineNumber] int number = 0)
        {
            //값이 Null일 경우 에러나서 ' 문자열 제거로 수정
            string escapedStr = query.Replace("'", "");
            // Single quotes are removed rather than escaped, so the logged text can differ from
            // the statement that ran, but it fits inside the quoted literal. CallerMemberName and
            // CallerLineNumber record which method wrote the log entry and where.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  INSERT INTO QR_CATCH_LOG  ");
            sb.AppendLine("       ( PAT_NO                      ");
            sb.AppendLine("       , METHOD_NAME                 ");
            sb.AppendLine("       , LINE_NUMBER                 ");
            sb.AppendLine("       , QUERY                 ");
            sb.AppendLine("       , NOW_DATE)                   ");
            sb.AppendLine("VALUES( '" + CUR_patno + "'                  ");
            sb.AppendLine("      , '" + name + "'                       ");
            sb.AppendLine($"       , '{number}'                    ");
            sb.AppendLine("       , '" + escapedStr + "'                    ");
            sb.AppendLine("      , NOW())                       ");
            DBConnect.execSQLRsltCnt(sb.ToString(), DBContactor.SQL_CONN_MOTION);
        }

        #endregion

        #region 폼과 관련된 이벤트
        private void SignageForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Restores the cursor that the constructor hid.
            Cursor.Show();
        }

        /// <summary>
        /// 클릭 시 작업표시줄 표시/숨김 전환
        /// </summary>
        private void axWindowsMediaPlayer1_ClickEvent(object sender, _WMPOCXEvents_ClickEvent e)
        {
            //대상 : 윈도우즈 7 이하의 경우
            int taskBarHwnd = Program.FindWindow("Shell_TrayWnd", "");

            // Each click on the player toggles the taskbar window found by the class name
            // Shell_TrayWnd.
            if (Program.IsWindowVisible(taskBarHwnd))
            {
                Program.HideTaskbar();
            }
            else
            {
                Program.ShowTaskbar();
            }
        }
        #endregion
    }
}
