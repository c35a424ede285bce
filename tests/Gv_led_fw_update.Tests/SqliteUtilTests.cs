/*
 * Settings jobs on real SQLite files: reading config.db as MainWindow.Flashing does, making a
 * settings database, the shipped config.db and its firmware file, and a failure reaching the log.
 */
using Gv_led_fw_update.CommonUtil;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace Gv_led_fw_update.Tests
{
    /// <summary>
    /// Exercises SqliteUtil against throwaway databases in the temp folder and against the shipped
    /// config.db. LogLength and LogSince let a test check only the log lines written after a given
    /// point, and GvDisplayTests uses them too, along with ShippedInfo. Tests that create databases
    /// use a new base name each time, so they never share a file.
    /// </summary>
    public class SqliteUtilTests
    {
        #region Helper
        /// <summary>
        /// This is the same file LogUtil appends to, in the program folder.
        /// </summary>
        private static readonly string _sLogPath = AppDomain.CurrentDomain.BaseDirectory + "Gv_led_fw_update.log";

        /// <summary>
        /// A new base name (without ".db") in the temp folder
        /// </summary>
        private static string NewBaseName()
        {
            // The GUID in "N" form is 32 hex digits without dashes, so every call gives a distinct
            // name. SqliteUtil adds ".db" to it.
            return Path.Combine(Path.GetTempPath(), "gvled_" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Log text written after nStart bytes
        /// </summary>
        internal static string LogSince(long nStart)
        {
            string sText = File.ReadAllText(_sLogPath);
            // Substring counts characters while LogLength returns bytes, so the offset lines up
            // only while the text before it is single-byte.
            return sText.Substring((int)nStart);
        }

        internal static long LogLength()
        {
            var fileInfo = new FileInfo(_sLogPath);
            // A log file that does not exist yet counts as length 0, so the first lines written to
            // it are still seen by LogSince.
            return fileInfo.Exists ? fileInfo.Length : 0;
        }
        #endregion

        [Fact]
        public void ReadInfo_GivesLastRow_AndEmptyForEmptyTable()
        {
            string sName = NewBaseName();
            Assert.True(SqliteUtil.CreateNewDatabase(sName));
            Assert.True(SqliteUtil.ConnectToDatabase(sName, out SQLiteConnection dbConnection));
            Assert.True(SqliteUtil.CreateTable(dbConnection, "config", "info text"));
            // An empty table gives "" rather than null.
            Assert.Equal("", SqliteUtil.ReadInfo(dbConnection, "config", "info"));

            SqliteUtil.FillTable(dbConnection, "config", "info", "{\"Info\": {\"FW_Ver\": \"1\"}}");
            SqliteUtil.FillTable(dbConnection, "config", "info", "{\"Info\": {\"FW_Ver\": \"2\"}}");
            // With two rows inserted, ReadInfo returns the later one, so FW_Ver reads "2" and not
            // "1".
            string sText = SqliteUtil.ReadInfo(dbConnection, "config", "info");
            SqliteUtil.CloseDatabase(dbConnection);

            Assert.Equal("2", JObject.Parse(sText)["Info"]["FW_Ver"].ToString());
        }

        [Fact]
        public void CreateNewDatabase_MakesDbFile_AndTableHelpersWriteIt()
        {
            string sName = NewBaseName();
            Assert.True(SqliteUtil.CreateNewDatabase(sName));
            Assert.True(File.Exists(sName + ".db"));

            Assert.True(SqliteUtil.ConnectToDatabase(sName, out SQLiteConnection dbConnection));
            Assert.True(SqliteUtil.CreateTable(dbConnection, "config", "info text"));
            // Creating a table name that already exists still returns true, even with a different
            // column list.
            Assert.True(SqliteUtil.CreateTable(dbConnection, "config", "other int"));
            // A null value is stored as an empty string, which the count query below finds as
            // exactly one row.
            SqliteUtil.FillTable(dbConnection, "config", "info", null);
            var command = new SQLiteCommand("select count(*) from config where info = ''", dbConnection);
            Assert.Equal(1L, Convert.ToInt64(command.ExecuteScalar()));

            long nStart = LogLength();
            // The space in the table name makes the SQL fail, so CreateTable returns false and
            // writes a line to the log.
            Assert.False(SqliteUtil.CreateTable(dbConnection, "bad table", "info text"));
            Assert.Contains("SqliteUtil CreateTable fail:", LogSince(nStart));
            SqliteUtil.CloseDatabase(dbConnection);
        }

        [Fact]
        public void ConnectToDatabase_InMissingFolder_FailsAndLogs()
        {
            long nStart = LogLength();
            // The parent folders do not exist, so opening the database fails. The out connection
            // is left null, and the failure is logged under the GvLoader source.
            string sName = Path.Combine(NewBaseName(), "missing", "config");

            Assert.False(SqliteUtil.ConnectToDatabase(sName, out SQLiteConnection dbConnection));
            Assert.Null(dbConnection);
            Assert.Contains("[GvLoader] SqliteUtil ConnectToDatabase fail:", LogSince(nStart));
        }

        [Fact]
        public void ShippedConfig_ParsesAndNamesFirmwareOfItsSize()
        {
            JObject jInfo = ShippedInfo();

            string sFile = AppDomain.CurrentDomain.BaseDirectory + "resource/" + jInfo["FW_File"].ToString();
            // The firmware file is looked up in the resource folder next to the binaries, and its
            // byte length must equal FW_FileSize.
            Assert.Equal(long.Parse(jInfo["FW_FileSize"].ToString()), new FileInfo(sFile).Length);
            foreach (var sKey in new[] { "IAP_CODE_SIZE", "IAP_ADDRESS", "AP_ADDRESS", "AP_DataSize", "I2C_Speed" })
                int.Parse(jInfo[sKey].ToString());
            Assert.NotNull(jInfo["FW_Ver"]);
            Assert.NotNull(jInfo["NeedReStart"]);
        }

        /// <summary>
        /// The Info object of src/resource/config.db, read as MainWindow.Flashing reads it
        /// </summary>
        internal static JObject ShippedInfo()
        {
            Assert.True(SqliteUtil.ConnectToDatabase(AppDomain.CurrentDomain.BaseDirectory + "resource/config", out SQLiteConnection dbConnection));
            string sText = SqliteUtil.ReadInfo(dbConnection, "config", "info");
            SqliteUtil.CloseDatabase(dbConnection);
            // The info column holds JSON with an "Info" object. Parsing that object's text again
            // gives a standalone JObject whose keys sit at the top level.
            return JObject.Parse(JObject.Parse(sText)["Info"].ToString());
        }
    }
}
