using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZalviVia.QR
{
    /// <summary>
    /// INI 파일 읽기/쓰기. 파일은 실행 파일 옆 INI 폴더의 &lt;file&gt;.ini (업데이트 때 교체되지 않음).
    /// </summary>
    public static class INI
    {
        private static string FilePath(string file)
        {
            return Path.Combine(Application.StartupPath, "INI", file + ".ini");
        }

        /// <summary>
        /// Returns the value of key in [section], or "" when the file, section or key is missing.
        /// </summary>
        public static string ReadConfig(string file, string section, string key)
        {
            string path = FilePath(file);
            if (!File.Exists(path))
                return string.Empty;

            string current = null;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current == section && eq > 0 && line.Substring(0, eq).Trim() == key)
                    return line.Substring(eq + 1).Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes key=value into [section] only when the key is not there yet, creating the file
        /// and the section as needed.
        /// </summary>
        public static void WriteConfigIfNotExists(string file, string section, string key, string value)
        {
            string path = FilePath(file);
            List<string> lines = new List<string>();
            if (File.Exists(path))
                lines.AddRange(File.ReadAllLines(path, Encoding.UTF8));
            else
                Directory.CreateDirectory(Path.GetDirectoryName(path));

            string current = null;
            int insertAt = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    if (current == section)
                        insertAt = i + 1;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current == section && eq > 0)
                {
                    if (line.Substring(0, eq).Trim() == key)
                        return;
                    insertAt = i + 1;
                }
            }

            if (insertAt < 0)
            {
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, key + "=" + value);
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }
    }
}
