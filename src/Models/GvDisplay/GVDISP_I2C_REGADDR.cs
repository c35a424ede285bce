/*
 * Describes one I2C transfer for the native read and write calls. Sequential layout with the Ansi
 * char set keeps the fields in declaration order, including a 256-byte register address buffer
 * held inline. The I2C class beside it has no members.
 */
using System.Runtime.InteropServices;

namespace Gv_led_fw_update.Models.GvDisplay
{
    /// <summary>
    /// I2C
    /// </summary>
    public class I2C
    {
    }

    /// <summary>
    /// I2C RegAddr
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct GVDISP_I2C_REGADDR
    {
        /// <summary>
        /// Saving port, currently only 0
        /// </summary>
        public byte nSavePort;

        /// <summary>
        /// Number of register address bytes used
        /// </summary>
        public int nRegAddrUsed;

        /// <summary>
        /// Register address
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] szRegAddr;

        /// <summary>
        /// Data size
        /// </summary>
        public int nDataSize;

        /// <summary>
        /// I2C speed
        /// </summary>
        public int nI2cSpeed;

        /// <summary>
        /// DDC port
        /// </summary>
        public byte nDDCPort;

        /// <summary>
        /// Allocate buffers
        /// </summary>
        public void Alloc()
        {
            // The array must exist with exactly 256 elements before the struct is passed by
            // reference, because ByValArray copies a fixed 256-byte block.
            szRegAddr = new byte[256];
        }
    }
}
