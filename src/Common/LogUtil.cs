/*
 * Writes failures to Gv_led_fw_update.log in the program folder, one timestamped line each with
 * its source. The worker thread and the UI thread both log, so writes are taken one at a time. In
 * silent mode this log is the only place a failure shows.
 */
using System;
using System.IO;

namespace Gv_led_fw_update.Common
{
    public class LogUtil
    {
        #region Param
        private static readonly object _oLock = new object();
        #endregion

        #region Method
        /// <summary>
        /// Append one error line to the log
        /// </summary>
        /// <param name="sSource">class or method that failed</param>
        /// <param name="sMessage">what failed</param>
        public static void Error(string sSource, string sMessage)
        {
            string sLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + sSource + "] " + sMessage + Environment.NewLine;
            lock (_oLock)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "Gv_led_fw_update.log", sLine);
            }
        }
        #endregion
    }
}
