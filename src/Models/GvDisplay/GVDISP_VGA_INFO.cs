/*
 * The native GvGetVgaInfo call fills this struct with parallel arrays indexed by card number, with
 * room for ten cards; nNumCards says how many entries are valid. The text fields are flat char
 * buffers cut into fixed-width per-card slots, and the string properties split them using
 * StringUtil. With no CharSet given, each char in these buffers maps to one native byte. Alloc
 * must run before the struct is passed to native code.
 */
using System.Runtime.InteropServices;

namespace Gv_led_fw_update.Models.GvDisplay
{
    /// <summary>
    /// Vga card information
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GVDISP_VGA_INFO
    {
        /// <summary>
        /// Number of available video cards
        /// </summary>
        public int nNumCards;

        /// <summary>
        /// Video card type array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Default.GVDISP_CARD_MAXNUM)]
        public VGA_TYPE[] nCardTypes;

        /// <summary>
        /// Video card memory array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Default.GVDISP_CARD_MAXNUM)]
        public int[] nMemorySizes;

        /// <summary>
        /// Video card VID array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Default.GVDISP_CARD_MAXNUM)]
        public ushort[] wVIDs;

        /// <summary>
        /// Video card DID array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Default.GVDISP_CARD_MAXNUM)]
        public ushort[] wDIDs;

        /// <summary>
        /// Video card SSID array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Default.GVDISP_CARD_MAXNUM)]
        public ushort[] wSSIDs;

        /// <summary>
        /// Video card SVID array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Default.GVDISP_CARD_MAXNUM)]
        public ushort[] wSVIDs;

        /// <summary>
        /// Device instance path
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
        public char[] szDevInsPath;

        /// <summary>
        /// Device description
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 640)]
        public char[] szDevDescs;

        /// <summary>
        /// Driver date array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public char[] szDrvDates;

        /// <summary>
        /// Driver version array
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public char[] szDrvVersions;

        /// <summary>
        /// Video card PCI location
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Default.GVDISP_CARD_MAXNUM)]
        public GVDISP_VGA_LOC[] stLocs;

        /// <summary>
        /// Sets the count to zero and gives every array the length its SizeConst declares, so the
        /// managed arrays match the fixed inline layout the native call fills; MainWindow calls it
        /// right before GvGetVgaInfo.
        /// </summary>
        public void Alloc()
        {
            nNumCards = 0;
            nCardTypes = new VGA_TYPE[Default.GVDISP_CARD_MAXNUM];
            nMemorySizes = new int[Default.GVDISP_CARD_MAXNUM];
            wVIDs = new ushort[Default.GVDISP_CARD_MAXNUM];
            wDIDs = new ushort[Default.GVDISP_CARD_MAXNUM];
            wSSIDs = new ushort[Default.GVDISP_CARD_MAXNUM];
            wSVIDs = new ushort[Default.GVDISP_CARD_MAXNUM];
            szDevInsPath = new char[1000];
            szDevDescs = new char[640];
            szDrvDates = new char[320];
            szDrvVersions = new char[320];
            stLocs = new GVDISP_VGA_LOC[Default.GVDISP_CARD_MAXNUM];
        }

        /// <summary>
        /// Each card has a 100-char slot, so 1000 chars hold ten; card 2 is read from index 200 up
        /// to its first zero. Each read builds a new array with nNumCards entries, and a count of
        /// zero gives an empty array.
        /// </summary>
        public string[] sDevInsPath
        {
            get { return Gv_led_fw_update.CommonUtil.StringUtil.GetStringArray(szDevInsPath, 100, nNumCards); }
        }

        /// <summary>
        /// Uses 64-char slots, so the 640-char buffer holds ten descriptions.
        /// </summary>
        public string[] sDevDescs
        {
            get { return Gv_led_fw_update.CommonUtil.StringUtil.GetStringArray(szDevDescs, 64, nNumCards); }
        }

        /// <summary>
        /// Uses 32-char slots, so the 320-char buffer holds ten dates, read the same way as the other
        /// text properties.
        /// </summary>
        public string[] sDrvDates
        {
            get
            {
                return Gv_led_fw_update.CommonUtil.StringUtil.GetStringArray(szDrvDates, 32, nNumCards);
            }
        }

        public string[] sDrvVersions
        {
            get
            {
                return Gv_led_fw_update.CommonUtil.StringUtil.GetStringArray(szDrvVersions, 32, nNumCards);
            }
        }
    }

    /// <summary>
    /// VGA Location
    /// </summary>
    /// <remarks>PCI Bus/Device/Function</remarks>
    public class VgaLocation
    {
        /// <summary>
        /// Bus, Device and Function are each held as a single byte.
        /// </summary>
        public byte Bus { get; set; }
        
        public byte Device { get; set; }
        
        public byte Function { get; set; }
    }
}
