/*
 * Static helpers over System.Data.SQLite. Callers pass a base name and ".db" is appended. A
 * connection comes from ConnectToDatabase, is used by the table helpers, and is closed by
 * CloseDatabase, in that order. The create, connect and close helpers log exceptions and return
 * false or nothing, while FillTable and ReadInfo let exceptions reach the caller. Table and column
 * names are pasted into the SQL text, so they must be plain identifiers.
 */
using System;
using System.Data.SQLite;

namespace Gv_led_fw_update.CommonUtil
{
    public class SqliteUtil
    {
        /// <summary>
        /// Create a database
        /// </summary>
        /// <param name="sDataBaseName">db file name，if not found the file，auto create</param>
        /// <returns>success:true，failure:false</returns>
        public static bool CreateNewDatabase(string sDataBaseName)
        {
            try
            {
                // The ".db" extension is added here as well, so the same base name works for
                // creating and for connecting.
                SQLiteConnection.CreateFile(sDataBaseName + ".db");
                return true;
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("GvLoader", "SqliteUtil CreateNewDatabase fail:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Connect to the database
        /// </summary>
        /// <param name="sDataBaseName">db file name</param>
        /// <param name="m_dbConnection">database object</param>
        /// <returns>success:true，failure:false</returns>
        public static bool ConnectToDatabase(string sDataBaseName, out SQLiteConnection m_dbConnection)
        {
            try
            {
                // MainWindow passes the program folder plus "config", which gives config.db.
                m_dbConnection = new SQLiteConnection(@"Data Source=" + sDataBaseName + @".db;Version=3;");
                m_dbConnection.Open();

                return true;
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("GvLoader", "SqliteUtil ConnectToDatabase fail:" + e.Message);

                // An out parameter must be assigned on every path, so a failed connect hands back
                // null and callers must check the return value before using the connection.
                m_dbConnection = null;
                return false;
            }
        }

        /// <summary>
        /// Close database connection
        /// </summary>
        /// <param name="m_dbConnection">database object</param>
        public static void CloseDatabase(SQLiteConnection m_dbConnection)
        {
            try
            {
                // A null connection throws inside the try, and the exception is only logged.
                m_dbConnection.Close();
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("GvLoader", "SqliteUtil CloseDatabase fail:" + e.Message);
            }
        }

        /// <summary>
        /// Create Table
        /// </summary>
        /// <param name="m_dbConnection">database object</param>
        /// <param name="sTableName">table name</param>
        /// <param name="sColumnInfo">column name format：'id' int, 'name' varchar(50)</param>
        /// <returns>success:true，failure:false</returns>
        public static bool CreateTable(SQLiteConnection m_dbConnection, string sTableName, string sColumnInfo)
        {
            try
            {
                // Because of "if not exists", calling this again for an existing table changes
                // nothing and still returns true, even when the column list differs.
                string sql = "create table if not exists " + sTableName + " (" + sColumnInfo + ")";
                SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("GvLoader", "SqliteUtil CreateTable fail:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Write information to the table
        /// </summary>
        /// <param name="m_dbConnection">database object</param>
        /// <param name="sTableName">table name</param>
        /// <param name="sColumnName">column name</param>
        /// <param name="sInfoText">write information</param>
        public static void FillTable(SQLiteConnection m_dbConnection, string sTableName, string sColumnName, string sInfoText)
        {
            // The value is bound as the @info parameter rather than pasted into the text, and only
            // one column is written per call.
            string sql = "insert into " + sTableName + " (" + sColumnName + ") values (@info)";// format:tableName (columnName1, columnName2)  VALUES (234223,'Python');
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            // A null value is stored as an empty string.
            command.Parameters.AddWithValue("@info", sInfoText ?? "");
            command.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Functions for reading information
        /// </summary>
        /// <param name="m_dbConnection">database object</param>
        /// <param name="sTableName">table name</param>
        /// <param name="sColumnName">column name</param>
        /// <returns>column data to be read</returns>
        public static string ReadInfo(SQLiteConnection m_dbConnection, string sTableName, string sColumnName)
        {
            // Reads every row; the loop overwrites sInfo each time, so the last row's value wins,
            // and an empty table returns an empty string. A column name that is not in the table
            // makes the reader throw, and that exception reaches the caller.
            string sql = "select * from " + sTableName;
            string sInfo = "";
            using (SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    sInfo = reader[sColumnName].ToString();
                }
            }

            return sInfo;
        }
    }
}
