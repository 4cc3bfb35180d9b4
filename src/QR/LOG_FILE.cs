/*
 * Appends timestamped lines to daily log files in a Log folder under the current working
 * directory, one file for general messages and one for QR messages. Each call opens, writes and
 * closes its file, so no handle stays open between calls.
 */
using System;
using System.IO;

namespace ZalviVia.QR
{
    class LOG_FILE
    {
        internal static void LogWrite(string str)
        {
            string strDirectoryPath;
            string strFileNamePath;

            string strTemp;

            // The path follows the process's current directory, not the executable's folder. The
            // file name starts with today's date in yyyyMMdd form, so each day gets a new file.
            strDirectoryPath = Environment.CurrentDirectory + "\\Log";
            strFileNamePath = strDirectoryPath + "\\" + DateTime.Today.ToString("yyyyMMdd") + "_SignageLog.log";

            DirectoryInfo DTI = new DirectoryInfo(strDirectoryPath);
            FileInfo FI = new FileInfo(strFileNamePath);

            try
            {
                if (DTI.Exists == false)
                    Directory.CreateDirectory(strDirectoryPath);

                // Both branches write the same [timestamp] message line. A missing file is created
                // by the StreamWriter constructor, and an existing one is appended to.
                if (FI.Exists == false)
                {
                    using (StreamWriter SW = new StreamWriter(strFileNamePath))
                    {
                        strTemp = string.Format("[{0}] {1}", DateTime.Now, str);
                        SW.WriteLine(strTemp);

                        SW.Close();
                    }
                }
                else
                {
                    using (StreamWriter SW = File.AppendText(strFileNamePath))
                    {
                        strTemp = string.Format("[{0}] {1}", DateTime.Now, str);

                        SW.WriteLine(strTemp);

                        SW.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // 로그 파일에 쓸 수 없으므로 다시 LogWrite 하지 않음
                System.Diagnostics.Trace.WriteLine("에러 : " + ex.ToString());
            }
        }

        /// <summary>
        /// Follows the same steps as LogWrite but writes to a file ending in _QrLog.log.
        /// </summary>
        internal static void QrLogWrite(string str)
        {
            string strDirectoryPath;
            string strFileNamePath;

            string strTemp;

            strDirectoryPath = Environment.CurrentDirectory + "\\Log";
            strFileNamePath = strDirectoryPath + "\\" + DateTime.Today.ToString("yyyyMMdd") + "_QrLog.log";

            DirectoryInfo DTI = new DirectoryInfo(strDirectoryPath);
            FileInfo FI = new FileInfo(strFileNamePath);

            try
            {
                if (DTI.Exists == false)
                    Directory.CreateDirectory(strDirectoryPath);

                if (FI.Exists == false)
                {
                    using (StreamWriter SW = new StreamWriter(strFileNamePath))
                    {
                        strTemp = string.Format("[{0}] {1}", DateTime.Now, str);
                        SW.WriteLine(strTemp);

                        SW.Close();
                    }
                }
                else
                {
                    using (StreamWriter SW = File.AppendText(strFileNamePath))
                    {
                        strTemp = string.Format("[{0}] {1}", DateTime.Now, str);

                        SW.WriteLine(strTemp);

                        SW.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure writing the QR log is recorded in the general log. If that also fails,
                // LogWrite falls back to Trace output and does not call itself.
                LogWrite("에러 : " + ex.ToString());
            }
        }
    }
}
