/*
 * Holds capacity constants plus interop types describing a graphics card's PCI location and GPU
 * vendor for the native display library.
 */
using System.Runtime.InteropServices;


namespace Gv_led_fw_update.Models.GvDisplay
{
    public struct Default
    {

        public const int GVDISP_CARD_MAXNUM = 10;
        public const int GVDISP_PLEVEL_MAXNUM = 15;
        public const int GVDISP_FANCURVE_MAXNUM = 15;

        // FPT
        public const int GVDISP_VFPT_MAXNUM = 255;
        public const int GVDISP_TFPT_MAXNUM = 3;
    }

    /// <summary>
    /// Sequential layout keeps the three bytes in declared order for marshaling to native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GVDISP_VGA_LOC
    {
        public byte acBus;
        public byte acDevice;
        public byte acFunction;
    }

    /// <summary>
    /// Explicit values keep these numbers fixed against reordering.
    /// </summary>
    public enum VGA_TYPE
    {
        ATI = 1,
        NVIDIA = 2,
        INTEL = 3
    }
}
