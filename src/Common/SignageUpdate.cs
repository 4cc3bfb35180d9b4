using ZalviVia.QR;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace ZalviVia.Common
{
    public class SignageUpdate
    {
        public const string ServerAddr = "api.dranono.com/signage"; // 업데이트 파일 가져오는 주소
        public static string UpdateVersionFilePath = Path.Combine(Application.StartupPath, "INI", "UpdateVersion.txt"); // 현재 버전 txt 명
        /// <summary>
        /// These three backups are excluded from the cleanup after a successful update and are
        /// removed only by DeleteOldBackupFiles.
        /// </summary>
        public static string exeBackupFilePath = Path.Combine(Application.StartupPath, "ZalviVia.exe_backup"); // exe파일 백업한 파일명
        public static string exePdbBackupFilePath = Path.Combine(Application.StartupPath, "ZalviVia.pdb_backup"); // pdb파일 백업한 파일명
        public static string NewtonSoftDllBackupFilePath = Path.Combine(Application.StartupPath, "Newtonsoft.Json.dll_backup"); // Newtonsoft 백업한 파일명




        /// <summary>
        /// Deletes the three backups that DeleteBackupFiles leaves behind. Each is removed only if
        /// present, so a call when none exist does nothing.
        /// </summary>
        public static void DeleteOldBackupFiles()
        {
            if (File.Exists(exeBackupFilePath))
            {
                File.Delete(exeBackupFilePath);
            }

            if (File.Exists(exePdbBackupFilePath))
            {
                File.Delete(exePdbBackupFilePath);
            }

            if (File.Exists(NewtonSoftDllBackupFilePath))
            {
                File.Delete(NewtonSoftDllBackupFilePath);
            }
        }

        /// <summary>
        /// Returns true only when an update was applied, and by then Application.Restart has
        /// already been called. A matching version, a missing server version and every error return
        /// false.
        /// </summary>
        public static bool CheckVersion()
        {
            LOG_FILE.LogWrite("프로그램 버전 체크 시작");
            try
            {
                string updateVersion = string.Empty;

                if (File.Exists(UpdateVersionFilePath)) // 파일이 있을 때
                {
                    updateVersion = File.ReadAllText(UpdateVersionFilePath);
                }
                else //파일이 없을 때
                {
                    string directoryPath = Path.GetDirectoryName(UpdateVersionFilePath);
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }

                    File.WriteAllText(UpdateVersionFilePath, "1.0.0.0"); // 기본 버전 1.0.0.0에서 체크
                    updateVersion = "1.0.0.0";
                }

                // 서버에서 버전 파일 가져오기
                string versionUrl = "https://" + ServerAddr + "/?type=version";
                LOG_FILE.LogWrite("업데이트 버전 텍스트 가져오기 주소 : " + versionUrl);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(versionUrl);
                req.Method = "GET";

                HttpWebResponse httpResponse = null;
                try
                {
                    httpResponse = (HttpWebResponse)req.GetResponse();
                }
                catch (WebException webEx)
                {
                    // A WebException carrying an HTTP response, such as a 404, is logged by its
                    // status code. One without a response, such as a connection failure, logs only
                    // its message. Both cases mark the connection as unavailable.
                    HttpWebResponse ex_httpResponse = webEx.Response as HttpWebResponse;
                    if (ex_httpResponse != null)
                    {
                        LogHttpErrors(ex_httpResponse, versionUrl, "서버에 버전 파일 찾기");
                        Program.IsInterNet = false;
                        return false;
                    }
                    else
                    {
                        LOG_FILE.LogWrite("알 수 없는 오류: " + webEx.Message);
                        Program.IsInterNet = false;
                        return false;
                    }
                }


                if (httpResponse != null)
                {
                    using (StreamReader responseReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        string jsonResult = responseReader.ReadToEnd();
                        JObject jsonObject = JObject.Parse(jsonResult);
                        // The reply is parsed as a JSON object. A missing UpdateVersion key yields
                        // null, which the check below treats as no update.
                        string retrievedUpdateVersion = jsonObject["UpdateVersion"]?.ToString();

                        LOG_FILE.LogWrite("서버 UpdateVersion 텍스트 - " + retrievedUpdateVersion);
                        LOG_FILE.LogWrite("현재 버전 : " + updateVersion);
                        LOG_FILE.LogWrite("업데이트 버전 : " + retrievedUpdateVersion);

                        if (updateVersion != retrievedUpdateVersion && !String.IsNullOrEmpty(retrievedUpdateVersion))
                        {
                            //파일에 버전 있는데 버전값이 다른경우
                            LOG_FILE.LogWrite("프로그램 버전 다름");
                            bool ret = Update(retrievedUpdateVersion);
                            return ret;
                        }
                        else
                        {
                            LOG_FILE.LogWrite("프로그램 버전 같음");
                            return false;
                        }
                    }
                }
                else
                {
                    Program.IsInterNet = false;
                    LOG_FILE.LogWrite("에러 : 프로그램 버전 api 주소 null 뜸");
                    return false;
                }
            }
            catch (Exception ex)
            {
                //알 수 없는 오류
                Program.IsInterNet = false;
                // This also catches JSON parse errors when the reply is not an object.
                LOG_FILE.LogWrite("에러 : 프로그램 버전 받아오는 API 주소에 문제 있음 " + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Returns true once the update succeeded and a restart was requested; every failure path
        /// restores the backups before returning false. The version file is rewritten only at the
        /// very end, so after a failure the next CheckVersion still sees the old version and tries
        /// again.
        /// </summary>
        private static bool Update(string updateVersion)
        {
            LOG_FILE.LogWrite("프로그램 버전 업데이트 시작");
            try
            {
                LOG_FILE.LogWrite("UPDATE 1");

                // Only the top level of the startup folder is listed, and its entries are moved
                // rather than copied.
                string[] files = Directory.GetFiles(Application.StartupPath);
                string[] directories = Directory.GetDirectories(Application.StartupPath);

                LOG_FILE.LogWrite("UPDATE 2");

                // 현재 실행중인 파일 백업 (.exe, .dll, .config 등)
                foreach (string file in files)
                {
                    string fileName = Path.GetFileName(file);
                    // Example: ZalviVia.exe is moved to ZalviVia.exe_backup, and
                    // RestoreBackupFilesToOriginalFiles strips the suffix to move it back.
                    string backupFileName = fileName + "_backup";
                    string backupFilePath = Path.Combine(Application.StartupPath, backupFileName);

                    // Any leftover backup from an earlier run is removed first, since File.Move
                    // fails when the destination exists.
                    if (File.Exists(backupFilePath))
                    {
                        File.Delete(backupFilePath);
                    }

                    File.Move(file, backupFilePath);
                }

                LOG_FILE.LogWrite("UPDATE 3 - 파일 백업 완료");

                // 현재 실행중인 폴더 백업 (데이터, 플레이어, INI, Log 폴더 제외)
                foreach (string directory in directories)
                {
                    LOG_FILE.LogWrite("directory : " + directory);

                    string directoryName = Path.GetFileName(directory);

                    // Data, player, INI and Log folders stay in place and are neither backed up
                    // nor replaced; the download loop skips the same names.
                    if (directoryName == "signageData" || directoryName == "signagePlayer" || directoryName == "INI" || directoryName == "Log")
                        continue;


                    LOG_FILE.LogWrite("UPDATE 3-1");

                    string backupDirectoryName = directoryName + "_backup";

                    LOG_FILE.LogWrite("UPDATE 3-2");

                    string backupDirectoryPath = Path.Combine(Application.StartupPath, backupDirectoryName);

                    LOG_FILE.LogWrite("UPDATE 3-3");

                    if (Directory.Exists(backupDirectoryPath))
                    {
                        Directory.Delete(backupDirectoryPath, true);
                    }

                    LOG_FILE.LogWrite("UPDATE 3-4");

                    Directory.Move(directory, backupDirectoryPath);

                    LOG_FILE.LogWrite("UPDATE 3-5");
                }

                LOG_FILE.LogWrite("UPDATE 4 - 백업 완료");

                //파일 업데이트
                string serverAddr = "https://" + ServerAddr + "/?type=program&folder=" + updateVersion;

                LOG_FILE.LogWrite("업데이트 파일리스트 가져오기 주소 : " + serverAddr);

                LOG_FILE.LogWrite("UPDATE 5");

                // A null list means the request or its JSON failed; an empty list means the server
                // listed nothing.
                List<Dictionary<string, string>> result = GetFileUrls(serverAddr);

                LOG_FILE.LogWrite("UPDATE 6");

                if (result != null)
                {
                    foreach (Dictionary<string, string> item in result)  //Updateprogram에 나와있는 파일 모두 가져오기
                    {
                        // Both keys exist in every entry, because GetFileUrls adds only entries
                        // that have them.
                        string fileUrl = item["Updateprogram"];
                        string type = item["Type"];
                        string fileName = Path.GetFileName(fileUrl);

                        //예외처리
                        if (fileName == "INI" || fileName == "Log" || fileName == "." || fileName == "signageData" || fileName == "signagePlayer")
                            continue;


                        // Downloads go to a name ending in _new, so a failed transfer leaves its
                        // partial data there and not under the real name. Example:
                        // Newtonsoft.Json.dll downloads to Newtonsoft.Json.dll_new and is then
                        // moved over Newtonsoft.Json.dll.
                        string newfilePath = Path.Combine(Application.StartupPath, fileName + "_new");
                        string replacefilePath = Path.Combine(Application.StartupPath, fileName);

                        LOG_FILE.LogWrite("UPDATE 7");


                        // GetFileUrls has already lowercased Type; any value other than directory
                        // is handled as a file.
                        if (type != "directory")
                        {
                            if (DownloadUpdateFiles(fileUrl, newfilePath) == 0)
                            {
                                // File.Move fails on an existing destination, so any file already
                                // at the target name is deleted first.
                                if (File.Exists(replacefilePath))
                                {
                                    File.Delete(replacefilePath);
                                }
                                File.Move(newfilePath, replacefilePath);
                            }
                            else
                            {
                                // Restoring moves every *_backup back over its unsuffixed name,
                                // which also discards files already replaced during this run.
                                RestoreBackupFilesToOriginalFiles();
                                RestoreBackupFoldersToOriginalFiles();
                                LOG_FILE.LogWrite("에러 : 파일 다운로드 받기 실패 - fileUrl" + fileUrl + ", newfilePath : " + newfilePath);
                                Program.IsInterNet = false;
                                return false;
                            }
                        }
                        else
                        {
                            string replaceDir = Path.GetFileName(replacefilePath);

                            if (replaceDir == ".") continue;

                            if (!Directory.Exists(newfilePath))
                            {
                                Directory.CreateDirectory(newfilePath);
                            }

                            // A folder's contents come from a second query that names both the
                            // version and the folder.
                            string serverDirAddr = "https://" + ServerAddr + "/?type=program&folder=" + updateVersion + "&Updatefolder=" + replaceDir;

                            LOG_FILE.LogWrite("폴더 내부 파일 가져오기 주소 : " + serverDirAddr);

                            List<Dictionary<string, string>> InnerfileUrls = GetFileUrls(serverDirAddr);

                            if (InnerfileUrls != null)
                            {
                                foreach (Dictionary<string, string> Inneritem in InnerfileUrls)  //폴더 내부 파일 다운로드
                                {
                                    string InnerfileUrl = Inneritem["Updateprogram"];
                                    string InnerfileType = Inneritem["Type"];
                                    string InnerfileName = Path.GetFileName(InnerfileUrl);

                                    if (InnerfileName == ".") continue;

                                    // Only entries typed file are fetched. Subfolders inside a
                                    // listed folder are not downloaded, so folder updates cover
                                    // one level.
                                    if (InnerfileType == "file")
                                    {
                                        if (DownloadUpdateFiles(InnerfileUrl, Path.Combine(newfilePath, InnerfileName)) != 0)
                                        {
                                            RestoreBackupFilesToOriginalFiles();
                                            RestoreBackupFoldersToOriginalFiles();
                                            LOG_FILE.LogWrite("에러 : 폴더 내부에 파일 받기 실패 - InnerFileName : " + InnerfileName);
                                            Program.IsInterNet = false;
                                            return false;
                                        }
                                    }
                                }

                                // Any folder still at the target name is deleted recursively so
                                // that Directory.Move can succeed.
                                if (Directory.Exists(replacefilePath))
                                {
                                    Directory.Delete(replacefilePath, true);
                                }

                                Directory.Move(newfilePath, replacefilePath);
                            }
                            else
                            {
                                // The partly filled _new folder is removed before restoring so it
                                // does not stay in the program directory.
                                if (Directory.Exists(newfilePath))
                                {
                                    Directory.Delete(newfilePath, true);
                                }
                                LOG_FILE.LogWrite("에러 : 폴더 파일 리스트 받기 실패");
                                RestoreBackupFilesToOriginalFiles();
                                RestoreBackupFoldersToOriginalFiles();
                                Program.IsInterNet = false;
                                return false;
                            }
                        }
                    }

                    // 업데이트 완료 후, 이전 버전의 파일 및 폴더 삭제
                    DeleteBackupFiles(exeBackupFilePath, exePdbBackupFilePath);

                    LOG_FILE.LogWrite(UpdateVersionFilePath);
                    LOG_FILE.LogWrite(updateVersion);
                    File.WriteAllText(UpdateVersionFilePath, updateVersion);

                    LOG_FILE.LogWrite("프로그램 버전 업데이트 성공");
                    // Application.Restart closes the application and starts a new instance, so a
                    // caller that receives true should expect the process to be ending.
                    Application.Restart();
                    return true;
                }
                else
                {
                    LOG_FILE.LogWrite("에러 : URL 파일 목록 가져오기 실패");
                    RestoreBackupFilesToOriginalFiles();
                    RestoreBackupFoldersToOriginalFiles();
                    Program.IsInterNet = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                //실패시 백업한 파일 원상복구 시키기

                RestoreBackupFilesToOriginalFiles();
                // An exception at any stage lands here, including one raised by a file move during
                // the backup step. Every *_backup present at that point is then moved back.
                RestoreBackupFoldersToOriginalFiles();

                LOG_FILE.LogWrite("에러 : Update : " + ex.Message);
                Program.IsInterNet = false;
                return false;
            }
        }

        /// <summary>
        /// Writes one log line per HTTP error, choosing the message by status code and tagging it
        /// with kind and url. Example: a 503 falls in the server-error group and is logged with its
        /// numeric code. 401, 402 and any unlisted code share the generic message.
        /// </summary>
        public static void LogHttpErrors(HttpWebResponse httpResponse, string url, string kind)
        {
            // 일반적인 HTTP 오류 코드별 처리
            switch (httpResponse.StatusCode)
            {
                case HttpStatusCode.NotFound:
                    LOG_FILE.LogWrite($"에러({kind}) : 서버에 파일이 없음(404) - " + url);
                    break;
                case HttpStatusCode.Forbidden:
                    LOG_FILE.LogWrite($"에러({kind}) : 접근 거부됨(403) - " + url);
                    break;
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.NotImplemented:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    LOG_FILE.LogWrite($"에러({kind}) : 서버 오류({(int)httpResponse.StatusCode}) - " + url);
                    break;
                case HttpStatusCode.RequestTimeout:
                    LOG_FILE.LogWrite($"에러({kind}) : 요청 시간 초과(408) - " + url);
                    break;
                case HttpStatusCode.BadRequest:
                    LOG_FILE.LogWrite($"에러({kind}) : 잘못된 요청(400) - " + url);
                    break;
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.PaymentRequired:
                default:
                    LOG_FILE.LogWrite($"에러({kind}) : HTTP 오류({(int)httpResponse.StatusCode}) - " + url);
                    break;
            }
        }

        //업데이트 파일들 다운로드
        private static int DownloadUpdateFiles(string fileUrl, string localPath)
        {
            // Returns 0 when DownloadFile completes and -1 on any exception; callers treat any
            // nonzero value as failure. The WebClient is disposed on both paths.
            using (WebClient client = new WebClient())
            {
                try
                {
                    client.DownloadFile(fileUrl, localPath);
                }
                catch (WebException webEx)
                {
                    HttpWebResponse ex_httpResponse = webEx.Response as HttpWebResponse;
                    if (ex_httpResponse != null)
                    {
                        LogHttpErrors(ex_httpResponse, fileUrl, "업데이트 파일 다운로드");
                    }
                    else
                    {
                        // 알 수 없는 오류 처리
                        LOG_FILE.LogWrite("에러(업데이트 파일 다운로드): " + webEx.Message + fileUrl);
                    }
                    return -1;
                }
                catch (Exception ex)
                {
                    // 기타 예외 처리
                    LOG_FILE.LogWrite("에러(업데이트 파일 다운로드): " + ex.Message + fileUrl);
                    return -1;
                }
            }
            return 0;
        }

        // 서버에서 가져오는 파일 리스트
        private static List<Dictionary<string, string>> GetFileUrls(string serverAddr)
        {
            // Parses a JSON array of objects with Updateprogram and Type keys into dictionaries,
            // with Type lowercased. An entry missing either key makes the whole result null, and
            // entries where either value is empty are skipped. An empty array gives an empty list,
            // not null.
            List<Dictionary<string, string>> fileInfoList = new List<Dictionary<string, string>>();

            try
            {
                using (WebClient client = new WebClient())
                {
                    // DownloadString decodes the body with this encoding, so non-ASCII file names
                    // in the list are read as UTF-8.
                    client.Encoding = System.Text.Encoding.UTF8;  //for Newtonsoft.Json

                    string jsonResponse = client.DownloadString(serverAddr); //서버에서 통신으로 파일리스트 가져오기
                    if (!String.IsNullOrEmpty(jsonResponse))
                    {
                        JArray jsonResult = JArray.Parse(jsonResponse); //json 파일 프로그램에 맞게 배열로 변환

                        foreach (JToken item in jsonResult)
                        {
                            if (item["Updateprogram"] != null && item["Type"] != null)
                            {
                                string fileUrl = item["Updateprogram"].ToString();
                                string type = item["Type"].ToString().ToLower();

                                if (!String.IsNullOrEmpty(fileUrl) && !String.IsNullOrEmpty(type))
                                {
                                    fileInfoList.Add(new Dictionary<string, string> { { "Updateprogram", fileUrl }, { "Type", type } }); //파일리스트 담기. 업데이트file, File|directory
                                }
                            }
                            else
                            {
                                LOG_FILE.LogWrite("에러(업데이트 파일 목록 가져오기): Updateprogram, Type 중 빈 값 있음");
                                return null;
                            }
                        }
                    }
                    else
                    {
                        LOG_FILE.LogWrite("에러(업데이트 파일 목록 가져오기): 파일 목록 빈 값");
                        return null;
                    }
                }
            }
            catch (WebException webEx)
            {
                // A WebException without an HTTP response is not logged here, and both cases
                // return null.
                HttpWebResponse ex_httpResponse = webEx.Response as HttpWebResponse;
                if (ex_httpResponse != null)
                {
                    LogHttpErrors(ex_httpResponse, serverAddr, "업데이트 파일 목록 가져오기");
                }
                return null;
            }
            catch (Exception ex)
            {
                LOG_FILE.LogWrite("에러(업데이트 파일 목록 가져오기): " + ex.Message + serverAddr);
                return null;
            }

            return fileInfoList;
        }

        // 업데이트 파일 실패시 백업파일을 원상복구 파일로 다시 생성
        private static void RestoreBackupFilesToOriginalFiles()
        {
            // Matches files in the startup folder whose names end in _backup. Replace removes the
            // suffix to get the original path, turning ZalviVia.exe_backup back into ZalviVia.exe.
            string[] backupFiles = Directory.GetFiles(Application.StartupPath, "*_backup");
            foreach (string file in backupFiles)
            {
                string originalFile = file.Replace("_backup", "");
                // A replaced or partly written original is deleted so File.Move can put the backup
                // back.
                if (File.Exists(originalFile))
                {
                    File.Delete(originalFile);
                }

                File.Move(file, originalFile);
            }
        }

        // 업데이트 파일 실패시 백업 폴더를 원상복구 폴더로 다시 생성
        private static void RestoreBackupFoldersToOriginalFiles()
        {
            // Folders are restored the same way. Each *_backup folder replaces the folder with the
            // unsuffixed name, which is first deleted recursively.
            string[] backupFolders = Directory.GetDirectories(Application.StartupPath, "*_backup");
            foreach (string folder in backupFolders)
            {
                string originalFolder = folder.Replace("_backup", "");
                if (Directory.Exists(originalFolder))
                {
                    Directory.Delete(originalFolder, true);
                }

                Directory.Move(folder, originalFolder);
            }
        }

        // 업데이트 성공시 백업파일 제거
        private static void DeleteBackupFiles(string exeBackupFilePath, string exePdbBackupFilePath)
        {
            // Each file and each folder has its own try block, so one backup that cannot be
            // deleted is logged without stopping the rest of the cleanup.
            string[] files = Directory.GetFiles(Application.StartupPath, "*_backup");

            foreach (string file in files)
            {
                // The three kept backups are left for DeleteOldBackupFiles.
                if (file != exeBackupFilePath && file != exePdbBackupFilePath && file != NewtonSoftDllBackupFilePath)
                {
                    try
                    {
                        File.Delete(file);
                        LOG_FILE.LogWrite("백업파일 삭제 성공 - " + file);
                    }
                    catch (Exception ex)
                    {
                        LOG_FILE.LogWrite("에러 : NewtonSoft - " + NewtonSoftDllBackupFilePath);

                        LOG_FILE.LogWrite("에러 : 백업파일 삭제 중 오류 발생 - " + file);
                        LOG_FILE.LogWrite("에러 : 백업파일 삭제 중 오류 발생(내용) - " + ex.ToString());
                    }
                }
            }

            string[] directories = Directory.GetDirectories(Application.StartupPath, "*_backup");

            foreach (string dir in directories)
            {
                try
                {
                    Directory.Delete(dir, true);
                    LOG_FILE.LogWrite("백업폴더 삭제 성공 - " + dir);
                }
                catch (Exception ex)
                {
                    LOG_FILE.LogWrite("에러 : 백업폴더 삭제 중 오류 발생 - " + dir);
                    LOG_FILE.LogWrite("에러 : 백업폴더 삭제 중 오류 발생(내용) - " + ex.ToString());
                }
            }
        }
    }
}
