/*
 * Declares bindings to functions exported by a native module, so managed code can call them as
 * static methods. Each binding uses the exact entry-point name and the cdecl convention, takes
 * Int32 arguments and returns a uint from the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace Gv_led_fw_update.Invoke
{
    /// <summary>
    /// The runtime loads the module on the first call to any method here, and a missing module
    /// throws DllNotFoundException at that point.
    /// </summary>
    public class GvLedFWUpdateDll
    {
        //=====================================Global variable=================================//
        private const string ModuleName = "GvLedFwUpdate.dll";

        //=============================Definition of I2C functions============================//
        [DllImport(ModuleName, EntryPoint = "I2CInitial", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CInitial(Int32 nIAPCodeSize);

        /// <summary>
        /// The float is passed by reference, so the native function writes the version straight
        /// into the caller's variable.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "I2CReadFWVersion", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CReadFWVersion(Int32 nAPAddress, Int32 nAPDataSize, Int32 nI2CSpeed, ref float fFWVersion);

        [DllImport(ModuleName, EntryPoint = "I2CAPChangeToIAP", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CAPChangeToIAP(Int32 nAPAddress);

        [DllImport(ModuleName, EntryPoint = "I2CIAPChangeToErase12ByteMode", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CIAPChangeToErase12ByteMode(Int32 nIAPAddress);

        [DllImport(ModuleName, EntryPoint = "I2CIAPSetAPFlashTable", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CIAPSetAPFlashTable(Int32 nAPFileSize);

        [DllImport(ModuleName, EntryPoint = "I2CIAPSubmitCRCAP", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CIAPSubmitCRCAP(Int32 nIAPAddress);

        [DllImport(ModuleName, EntryPoint = "I2CIAPFlashAP12ByteMode", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CIAPFlashAP12ByteMode(Int32 nIAPAddress);

        /// <summary>
        /// ExactSpelling stops the runtime from searching for A- or W-suffixed variants, so a
        /// renamed export fails with EntryPointNotFoundException.
        /// </summary>
        [DllImport(ModuleName, EntryPoint = "I2CIAPChangeToAP", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint I2CIAPChangeToAP(Int32 nIAPAddress);
    }
}
