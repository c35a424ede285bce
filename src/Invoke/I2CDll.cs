/*
 * Declares the native I2C write and read calls in GvDisplayA.dll. Each takes a card index and a
 * GVDISP_I2C_REGADDR passed by reference, and that struct's buffer must already be allocated. For
 * the read, the caller's byte array is pinned during the call because bytes are blittable, so the
 * data written by native code lands directly in it.
 */
using Gv_led_fw_update.Models.GvDisplay;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Gv_led_fw_update.Invoke
{
    /// <summary>
    /// I2CDll
    /// </summary>
    public class I2CDll
    {
        private const string ModuleName = "GvDisplayA.dll";

        /// <summary>
        /// I2C Write
        /// </summary>
        /// <param name="nGpuIndex">Graphics card index</param>
        /// <param name="pRegAddr">I2C register address</param>
        /// <returns>success:0, failure:-1</returns>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvWriteI2C(int nGpuIndex, ref GVDISP_I2C_REGADDR pRegAddr);

        /// <summary>
        /// I2C Read
        /// </summary>
        /// <param name="nGpuIndex">Graphics card index</param>
        /// <param name="pRegAddr">I2C register address</param>
        /// <param name="szData">Read data</param>
        /// <param name="nSize">Block reads must be read multiple times.Each time the amount of data is 4,the nSize must be 4</param>
        /// <returns>success:0, failure:-1</returns>
        [DllImport(ModuleName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GvReadI2C(int nGpuIndex, ref GVDISP_I2C_REGADDR pRegAddr, byte[] szData, int nSize = 4);
    }
}
