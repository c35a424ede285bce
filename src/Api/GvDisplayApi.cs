/*
 * Wraps the native display library's load and release calls so callers get a plain success flag. A
 * nonzero native return code or any thrown exception becomes a logged error and a false result, so
 * no failure escapes as an exception.
 */
using Gv_led_fw_update.Common;
using Gv_led_fw_update.Invoke;
using System;
using System.Runtime.ExceptionServices;

namespace Gv_led_fw_update.Api
{
    public class GvDisplayApi
    {
        /// <summary>
        /// The attribute lets the catch block on .NET Framework also receive corrupted-state
        /// exceptions, such as access violations, raised inside the native call, instead of the
        /// process ending.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static bool Init()
        {
            try
            {
                // The native call reports success as 0, so any other code counts as failure.
                if (GvDisplayDll.GvInitDispLib() != 0) 
                {
                    LogUtil.Error("ucVga.GvDisplayApi", "Init fail");
                    return false;
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error("ucVga.GvDisplayApi", "Init fail:" + ex.Message);
                return false;
            }

            return true;
        }

        [HandleProcessCorruptedStateExceptions]
        public static bool Free()
        {
            try
            {
                // Same convention as Init: 0 is success, and any other value is logged and
                // reported as false.
                if (GvDisplayDll.GvFreeDispLib() != 0)
                {
                    LogUtil.Error("ucVga.GvDisplayApi", "Free fail");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("ucVga.GvDisplayApi", "Free fail:" + ex.Message);
                return false;
            }

            return true;

        }
    }
}
