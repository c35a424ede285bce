/*
 * Turns zero-terminated char buffers from native structs into strings. The first GetString reads
 * from the start of the buffer, the second reads slot nIndex of width nLength, and GetStringArray
 * builds one string per slot. Each method logs any exception and returns an empty result.
 */
using System;

namespace Gv_led_fw_update.CommonUtil
{
    public class StringUtil
    {
        /// <summary>
        /// GetString : char array，if there is 0，stop reading
        /// </summary>
        /// <param name="szData"></param>
        /// <param name="nLength"></param>
        /// <returns></returns>
        public static string GetString(char[] szData, int nLength)
        {
            try
            {
                if (szData == null)
                {
                    return "";
                }
                else
                {
                    string sCache = "";
                    // Stops at the first zero; for example, ['A','B','\0','C'] with length 4 gives
                    // "AB".
                    for (int i = 0; i < nLength; i++)
                    {
                        if (szData[i] == 0)
                            break;

                        sCache += (szData[i]);
                    }

                    return sCache.Replace("\0", "");
                }
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("StringUtil", "GetString fail:" + e.Message);
                return "";
            }
        }

        /// <summary>
        /// GetString : char array，if there is 0，stop reading
        /// </summary>
        /// <param name="szData"></param>
        /// <param name="nLength"></param>
        /// <returns></returns>
        public static string GetString(char[] szData, int nLength, int nIndex)
        {
            try
            {
                string sCache = "";
                for (int i = 0; i < nLength; i++)
                {
                    // Slot nIndex starts at nIndex*nLength; with nLength 64, slot 2 covers chars
                    // 128 to 191.
                    if (szData[(nIndex * nLength) + i] == 0)
                        break;

                    sCache += (szData[(nIndex * nLength) + i]);
                }

                return sCache.Replace("\0", "");
            }
            catch (Exception e)
            {
                // Reading past the end of the array lands here, and the result is empty even if
                // some chars were already read.
                Common.LogUtil.Error("StringUtil", "GetString fail:" + e.Message);
                return "";
            }
        }

        /// <summary>
        /// GetString : char array，if there is 0，stop reading
        /// </summary>
        /// <param name="szData"></param>
        /// <param name="nLength"></param>
        /// <returns></returns>
        public static string[] GetStringArray(char[] szData, int nLength, int nCount)
        {
            try
            {
                string[] sRtn = new string[nCount];

                // A count of 0 gives an empty array; a negative count throws, and the catch
                // returns an empty array.
                for (int i = 0; i < nCount; i++)
                    sRtn[i] = GetString(szData, nLength, i);

                return sRtn;
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("StringUtil", "GetStringArray fail:" + e.Message);
                return new string[] { };
            }
        }
    }
}
