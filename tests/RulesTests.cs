/*
 * Checks three helpers of the program: INI defaults and section-scoped reads, log writes that fail
 * without throwing, and the splitting of playlist entries into path, type and time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using ZalviVia.QR;

namespace ZalviVia.Tests
{
    public class RulesTests
    {
        [Fact]
        public void IniDefaultsNeverOverwriteAValueAndKeysAreReadFromTheirOwnSection()
        {
            string path = Path.Combine(Application.StartupPath, "INI", "rules.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // QR_ENABLED already exists in Program_Setting, while QR_COM exists only under Other.
            File.WriteAllText(path, "[Other]\nQR_COM=COM9\n[Program_Setting]\nQR_ENABLED=1\n");

            INI.WriteConfigIfNotExists("rules", "Program_Setting", "QR_ENABLED", "0");
            INI.WriteConfigIfNotExists("rules", "Program_Setting", "QR_COM", "COM2");

            Assert.Equal("1", INI.ReadConfig("rules", "Program_Setting", "QR_ENABLED"));
            Assert.Equal("COM2", INI.ReadConfig("rules", "Program_Setting", "QR_COM"));
            Assert.Equal("COM9", INI.ReadConfig("rules", "Other", "QR_COM"));
            // A missing key and a missing ini file both read as an empty string.
            Assert.Equal("", INI.ReadConfig("rules", "Program_Setting", "SIGNAGE_DB_IP"));
            Assert.Equal("", INI.ReadConfig("missing", "Program_Setting", "QR_ENABLED"));
        }

        [Fact]
        public void LogThatCannotBeWrittenIsDroppedAndTheCallReturns()
        {
            string work = Temp.Folder("unwritable-log");
            // A plain file named Log sits where the Log folder would be created, so the log writes
            // cannot succeed.
            File.WriteAllText(Path.Combine(work, "Log"), "a file where the Log folder belongs");
            string before = Environment.CurrentDirectory;
            Environment.CurrentDirectory = work;
            try
            {
                LOG_FILE.LogWrite("사이니지 폼 시작");
                LOG_FILE.QrLogWrite("QR 작업 시작");
            }
            finally
            {
                // Restored in finally, so later tests keep the old directory even if a write
                // throws.
                Environment.CurrentDirectory = before;
            }
            // Reaching here proves neither call threw, and the file was not replaced by a folder.
            Assert.True(File.Exists(Path.Combine(work, "Log")));
        }

        [Theory]
        [InlineData("/media/clip.MP4∮7", "M", "7")]
        [InlineData("/media/photo.Jpeg∮3", "I", "3")]
        [InlineData("/media/notes.txt∮1", "", "1")]
        public void PlaylistEntriesGiveTheirPathTypeAndTime(string entry, string type, string time)
        {
            Assert.Equal(entry.Split('∮')[0], SignageForm.GetFileInfo(entry, "name"));
            Assert.Equal(type, SignageForm.GetFileInfo(entry, "type"));
            Assert.Equal(time, SignageForm.GetFileInfo(entry, "time"));
        }
    }
}
