/*
 * Declares the native entry points that start, release and query the display library in
 * GvDisplayA.dll, which is loaded from the program folder at the first call. All three use cdecl
 * and exact export names, and each returns a uint code where 0 means success.
 */
using Gv_led_fw_update.Models.GvDisplay;
using System.Runtime.InteropServices;

namespace Gv_led_fw_update.Invoke
{
    /// <summary>
    /// GvDisplayDll
    /// </summary>
    public class GvDisplayDll
    {
        /// <summary>
        /// Uses the same module name as I2CDll, so both classes bind to the one copy of the DLL
        /// loaded in the process.
        /// </summary>
        private const string ModuleName = "GvDisplayA.dll";

        /// <summary>
        /// Initialize the encapsulation library resource
        /// </summary>
        /// <returns></returns>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvInitDispLib();

        /// <summary>
        /// Release encapsulation library resources
        /// </summary>
        /// <returns></returns>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvFreeDispLib();

        /// <summary>
        /// Obtain video card information
        /// </summary>
        /// <param name="vgaInfo">video card information structure</param>
        /// <returns>success:0, failure:Error code</returns>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvGetVgaInfo(ref GVDISP_VGA_INFO vgaInfo);
    }
}
