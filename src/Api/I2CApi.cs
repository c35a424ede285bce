/*
 * Sends and receives raw byte commands over I2C through the native library. SendData and ReadData
 * both fill a GVDISP_I2C_REGADDR request: DDC port 1, no register-address mode, save port 0xea,
 * and the command bytes copied into szRegAddr. They pass it to the native write or read call,
 * retrying up to three times. I2CReadChipset builds on ReadData to query a vendor byte from GPU
 * index 0.
 */
using Gv_led_fw_update.Common;
using Gv_led_fw_update.Invoke;
using Gv_led_fw_update.Models.GvDisplay;
using System;
using System.Runtime.ExceptionServices;

namespace Gv_led_fw_update.Api
{
    public class I2CApi
    {
        public static bool isIntelCard = false;

        /// <summary>
        /// Sends command 0x10 0x01, zero-padded to 64 bytes, and reads 4 bytes back. nChipsetVendor
        /// starts at 0x02 and is replaced by the second reply byte only when the first byte is 0x10
        /// or 0x01. For example, the reply {0x10, 0x05, ...} yields 5. A reply with any other first
        /// byte still returns true, with the value left at 0x02.
        /// </summary>
        public static bool I2CReadChipset(int nAPAddress, int nAPDataSize, int nI2C_Speed, out int nChipsetVendor)
        {
            nChipsetVendor = 0x02;
            try
            {
                byte[] szCmd = new byte[64];
                szCmd[0] = 0x10;
                szCmd[1] = 0x01;
                byte[] szRecv = new byte[4];
                // The full 64-byte buffer length is passed as the data size, not just the two
                // meaningful bytes.
                if (!ReadData(0, szCmd, szCmd.Length, szRecv, szRecv.Length))
                {
                    LogUtil.Error("I2CApi", "I2CReadChipset ReadData fail");
                    return false;
                }
                if (szRecv[0] == 0x10 || szRecv[0] == 0x01)
                {
                    nChipsetVendor = szRecv[1];
                }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error("Gv_led_fw_update.Api.I2CApi", "I2CReadChipset fail:" + ex.Message);
                return false;
            }

        }

        [HandleProcessCorruptedStateExceptions]
        public static bool SendData(int nGPUIndex, byte[] szCmd, int nSize, byte nSavePort = 0xc2, int nI2cSpeed = 100)
        {
            try
            {
                GVDISP_I2C_REGADDR vRegAddr = new GVDISP_I2C_REGADDR();
                vRegAddr.Alloc();
                vRegAddr.nDDCPort = 1;
                vRegAddr.nRegAddrUsed = 0;
                vRegAddr.nI2cSpeed = nI2cSpeed;
                // szRegAddr, allocated by Alloc, must hold at least szCmd.Length bytes. Otherwise
                // the copy throws, and the catch turns that into false.
                for (int j = 0; j < szCmd.Length; j++)
                {
                    vRegAddr.szRegAddr[j] = szCmd[j];
                }
                vRegAddr.nSavePort = 0xea;
                vRegAddr.nDataSize = nSize;
                // Each retry reuses the same request. Only a third consecutive nonzero result is
                // logged and returns false; success on any attempt returns true.
                if (I2CDll.GvWriteI2C(nGPUIndex, ref vRegAddr) != 0)
                    if (I2CDll.GvWriteI2C(nGPUIndex, ref vRegAddr) != 0)
                            if (I2CDll.GvWriteI2C(nGPUIndex, ref vRegAddr) != 0)
                            {
                                LogUtil.Error("I2CApi", "SendData GvWriteI2C fail");
                                return false;
                            }
                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Error("I2CApi", "SendData fail" + ex.Message);
                return false;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static bool ReadData(int nGPUIndex, byte[] szCmd, int nDataSize, byte[] szRecv, int nRecvSize, int nI2cSpeed = 100)
        {

            try
            {
                GVDISP_I2C_REGADDR vRegAddr = new GVDISP_I2C_REGADDR();
                vRegAddr.Alloc();
                vRegAddr.nDDCPort = 1;
                vRegAddr.nRegAddrUsed = 0;
                vRegAddr.nI2cSpeed = nI2cSpeed;
                for (int j = 0; j < szCmd.Length; j++)
                {
                    vRegAddr.szRegAddr[j] = szCmd[j];
                }
                vRegAddr.nSavePort = 0xea;
                vRegAddr.nDataSize = nDataSize;

                // szRecv is filled by the native read, so it must be at least nRecvSize bytes. The
                // same three-attempt retry applies as in SendData.
                if (I2CDll.GvReadI2C(nGPUIndex, ref vRegAddr, szRecv, nRecvSize) != 0)
                    if (I2CDll.GvReadI2C(nGPUIndex, ref vRegAddr, szRecv, nRecvSize) != 0)
                            if (I2CDll.GvReadI2C(nGPUIndex, ref vRegAddr, szRecv, nRecvSize) != 0)
                            {
                                LogUtil.Error("I2CApi", "ReadData GvReadI2C fail");
                                return false;
                            }
                return true;
            }
            catch(Exception ex)
            {
                LogUtil.Error("I2CApi", "ReadData fail" + ex.Message);
                return false;
            }
        }
    }
}
