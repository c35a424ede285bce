/*
 * A managed record for one card: identifiers, PCI location, and driver and firmware text as plain
 * settable properties with no logic of their own. VID, DID, SSID and SVID are 16-bit unsigned
 * values, like the entries of the native card arrays.
 */
namespace Gv_led_fw_update.Models.GvDisplay
{
    public class VgaInfo
    {
        public int CardIndex { get; set; }

        public int CardType { get; set; }

        public string Modelname { get; set; }

        public string ModelVersion { get; set; }

        public string BiosVersion { get; set; }

        public string PID { get; set; }

        public int MemorySize { get; set; }
        
        public ushort VID { get; set; }
        
        public ushort DID { get; set; }

        public ushort SSID { get; set; }

        public ushort SVID { get; set; }

        public string DevInsPath { get; set; }

        public string DevDesc { get; set; }

        public string DrvDate { get; set; }

        public string DrvVersion { get; set; }

        public string FwVersion { get; set; }
        
        /// <summary>
        /// VgaLocation is a class, so Loc is null until it is assigned.
        /// </summary>
        public VgaLocation Loc { get; set; }
        
        public uint Feature { get; set; }
    }
}
