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
        /// Index of the key's line in [section], or -1. endOfSection is the index after the
        /// section's last line (header or key), or -1 when there is no such section.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int endOfSection)
        {
            string current = null;
            endOfSection = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    if (current == section)
                        endOfSection = i + 1;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current == section && eq > 0)
                {
                    if (line.Substring(0, eq).Trim() == key)
                        return i;
                    endOfSection = i + 1;
                }
            }
            return -1;
        }

        private static List<string> ReadLines(string path)
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
        }

        /// <summary>
        /// Returns the value of key in [section], or "" when the file, section or key is missing.
        /// </summary>
        public static string ReadConfig(string file, string section, string key)
        {
            List<string> lines = ReadLines(FilePath(file));
            int at = FindKey(lines, section, key, out int endOfSection);
            return at < 0 ? string.Empty : lines[at].Substring(lines[at].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Writes key=value into [section] only when the key is not there yet, creating the file
        /// and the section as needed.
        /// </summary>
        public static void WriteConfigIfNotExists(string file, string section, string key, string value)
        {
            string path = FilePath(file);
            List<string> lines = ReadLines(path);
            if (FindKey(lines, section, key, out int insertAt) >= 0)
                return;

            Directory.CreateDirectory(Path.GetDirectoryName(path));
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
