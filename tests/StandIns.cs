using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZalviVia.Tests
{
    /// <summary>The test clinic in the local MariaDB (loaded by sql/setup.sh), and this machine as its device.</summary>
    internal static class Db
    {
        public const string Ykiho = "11111111";
        private const string Conn = "Server=127.0.0.1;Port=3306;Uid=DB_USER_PLACEHOLDER;Pwd=DB_PASSWORD_PLACEHOLDER;";

        static Db()
        {
            Config(Application.StartupPath);
        }

        /// <summary>Points the program in folder at this machine's signage database, before a form is created.</summary>
        public static void Config(string folder, string more = "")
        {
            Directory.CreateDirectory(Path.Combine(folder, "INI"));
            File.WriteAllText(Path.Combine(folder, "INI", "config.ini"), "[Program_Setting]\nSIGNAGE_DB_IP=127.0.0.1\n" + more);
        }

        public static int Exec(string sql, params object[] values)
        {
            return Run(sql, values, cmd => cmd.ExecuteNonQuery());
        }

        public static object Scalar(string sql, params object[] values)
        {
            return Run(sql, values, cmd => cmd.ExecuteScalar());
        }

        public static DataTable Table(string sql)
        {
            return Run(sql, new object[0], cmd =>
            {
                DataTable table = new DataTable();
                new MySqlDataAdapter(cmd).Fill(table);
                return table;
            });
        }

        private static T Run<T>(string sql, object[] values, Func<MySqlCommand, T> run)
        {
            using (MySqlConnection conn = new MySqlConnection(Conn))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@" + i, values[i]);
                conn.Open();
                return run(cmd);
            }
        }

        /// <summary>Empties every table, then registers this machine in an active group of the clinic,
        /// whose chart database is MOTION (on localhost) and QR database QR (on 127.0.0.1).</summary>
        public static void Clinic()
        {
            foreach (string table in new[] { "SIGNAGE.DEVICE", "SIGNAGE.DEVICE_GROUP", "SIGNAGE.CONTENT", "SIGNAGE.MASTER_DB",
                                             "MOTION.PTNT_INFO", "MOTION.PTNT_DETL", "MOTION.QR_CATCH_LOG", "QR.QR_INFO" })
                Exec("DELETE FROM " + table);
            Exec("INSERT INTO SIGNAGE.DEVICE VALUES (@0, @1, 1, 1)", SignageForm.ComputerMacAddress().Replace(":", "-"), Ykiho);
            Exec("INSERT INTO SIGNAGE.DEVICE_GROUP VALUES (@0, 1, 1)", Ykiho);
            Exec("INSERT INTO SIGNAGE.MASTER_DB VALUES (@0, 0, 'localhost', 'DB_USER_PLACEHOLDER', 'DB_PASSWORD_PLACEHOLDER', 3306, 'MOTION', 0, 0)", Ykiho);
            Exec("INSERT INTO SIGNAGE.MASTER_DB VALUES (@0, 2, '127.0.0.1', 'DB_USER_PLACEHOLDER', 'DB_PASSWORD_PLACEHOLDER', 3306, 'QR', 0, 0)", Ykiho);
        }
    }

    /// <summary>The web stand-in (stubs/webserver.py) on the port of http_proxy, serving Releases and Content, and the
    /// update server over TLS with the certificate in Tls, which a program run with XDG_CONFIG_HOME=Tls trusts.</summary>
    internal static class Web
    {
        public static string Releases => Temp.Folder("releases", false);
        public static readonly string Content = Temp.Folder("content");
        public static readonly string Tls = Temp.Folder("tls");
        private static Process server;

        static Web()
        {
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Stop();
        }

        private static int Port => new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port;

        public static void Start()
        {
            if (server != null)
                return;
            server = Process.Start(new ProcessStartInfo("python3", $"\"{Temp.Root}/stubs/webserver.py\" {Port} \"{Releases}\" \"{Content}\" \"{Tls}\"") { UseShellExecute = false });
            Ui.PumpUntil(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch (SocketException) { return false; } }, 10);
        }

        public static void Stop()
        {
            if (server == null)
                return;
            if (!server.HasExited)
                server.Kill();
            server.WaitForExit();
            server = null;
        }
    }

    internal static class Temp
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>A folder of the tests, emptied unless asked not to.</summary>
        public static string Folder(string name, bool empty = true)
        {
            string path = Path.Combine(Path.GetTempPath(), "zalvivia-tests", name);
            if (empty)
                Process.Start("rm", $"-rf \"{path}\"").WaitForExit();
            Directory.CreateDirectory(path);
            return path;
        }

        public static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    /// <summary>
    /// The program started as start.sh starts it: a copy of its build output in App, pointed at this
    /// machine's databases, run from Work (Log/, shutdown.log) by Mono under the name ZalviVia.
    /// </summary>
    internal sealed class ProgramRun : IDisposable
    {
        public readonly string App = Temp.Folder("app");
        public readonly string Work = Temp.Folder("work");
        private readonly List<Process> started = new List<Process>();

        public ProgramRun()
        {
            foreach (string file in Directory.GetFiles(Path.Combine(Temp.Root, "src", "bin", "Release", "net48")))
                File.Copy(file, Path.Combine(App, Path.GetFileName(file)));
            Db.Config(App);
            File.Copy(new FileInfo("/usr/bin/mono-sgen").FullName, Path.Combine(Work, "ZalviVia"));
            Process.Start("chmod", $"+x \"{Work}/ZalviVia\"").WaitForExit();
        }

        public string ShutdownLog => Path.Combine(Work, "shutdown.log");

        public string Log
        {
            get
            {
                string folder = Path.Combine(Work, "Log");
                return Directory.Exists(folder) ? string.Concat(Directory.GetFiles(folder, "*_SignageLog.log").Select(File.ReadAllText)) : "";
            }
        }

        /// <summary>Starts a copy; with a clock time it runs under faketime from that time on.</summary>
        public Process Start(string clock = null)
        {
            string launch = $"\"{Work}/ZalviVia\" \"{App}/ZalviVia.exe\"";
            ProcessStartInfo info = clock == null
                ? new ProcessStartInfo($"{Work}/ZalviVia", $"\"{App}/ZalviVia.exe\"")
                : new ProcessStartInfo("faketime", $"\"{clock}\" {launch}");
            info.UseShellExecute = false;
            info.WorkingDirectory = Work;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["PATH"] = Path.Combine(Temp.Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            info.EnvironmentVariables["SHUTDOWN_LOG"] = ShutdownLog;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Web.Tls;
            Process process = Process.Start(info);
            started.Add(process);
            return process;
        }

        public bool WaitForLog(string text, double seconds, int times = 1)
        {
            return Ui.PumpUntil(() => Occurrences(Log, text) >= times, seconds);
        }

        public static int Occurrences(string text, string part)
        {
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }

        public void Dispose()
        {
            // Also the copy that a restart started under plain Mono.
            // Each copy is killed, not the faketime that waits for it, and every process started here is
            // reaped, so that no dead copy still counts as a running ZalviVia.
            Process.Start("pkill", $"-f \"^[^ ]*(mono|ZalviVia) {App}/ZalviVia.exe\"").WaitForExit();
            foreach (Process process in started)
                process.WaitForExit();
        }
    }
}
