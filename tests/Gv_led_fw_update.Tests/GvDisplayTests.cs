/*
 * Card and I2C jobs through GvDisplayApi, GvDisplayDll, I2CApi and the native structs, against
 * the stand-in display library built from stubs/GvDisplayA.c into the output folder.
 */
using Gv_led_fw_update.Api;
using Gv_led_fw_update.CommonUtil;
using Gv_led_fw_update.Invoke;
using Gv_led_fw_update.Models.GvDisplay;
using System;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the program's log and the stand-in's i2c.log, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gv_led_fw_update.Tests
{
    /// <summary>
    /// Checks that the native display library reports its cards and per-card text fields, and that
    /// I2CApi reads a chipset and sends packets through it. Results are compared against the
    /// shipped config.db, the last line of i2c.log, and lines this test appends to the program log.
    /// Both log files are shared with SqliteUtilTests, which supplies the log-offset and config
    /// helpers used here.
    /// </summary>
    public class GvDisplayTests
    {
        #region Helper
        private static GVDISP_VGA_INFO GetVgaInfo()
        {
            GVDISP_VGA_INFO vgaInfo = new GVDISP_VGA_INFO();
            // Alloc is called on the new struct before GvGetVgaInfo fills it by ref, and any
            // return code other than 0 fails the test.
            vgaInfo.Alloc();
            Assert.Equal(0u, GvDisplayDll.GvGetVgaInfo(ref vgaInfo));
            return vgaInfo;
        }
        #endregion

        [Fact]
        public void FindsCard_WhoseSsidMatchesShippedConfig()
        {
            // Free runs before Init so the card list is read after a fresh start, whatever earlier
            // tests did, and both calls must succeed.
            Assert.True(GvDisplayApi.Free());
            Assert.True(GvDisplayApi.Init());
            GVDISP_VGA_INFO vgaInfo = GetVgaInfo();

            Assert.Equal(2, vgaInfo.nNumCards);
            // The padding keeps leading zeros, so an SSID of 0x0A2C formats as "a2c", pads to
            // "0a2c" and uppercases to "0A2C", which is the form Model_SSID takes after ToUpper.
            var sSSID = vgaInfo.wSSIDs[0].ToString("x").PadLeft(4, '0').ToUpper();
            Assert.Equal(SqliteUtilTests.ShippedInfo()["Model_SSID"].ToString().ToUpper(), sSSID);
        }

        [Fact]
        public void CardTextFields_SplitPerCard()
        {
            GVDISP_VGA_INFO vgaInfo = GetVgaInfo();

            // Each text field comes back as one string per card, in card order.
            Assert.Equal(new[] { "PCI\\VEN_1234&DEV_5678&SUBSYS_0A2C9ABC\\0", "PCI\\VEN_1234&DEV_5679&SUBSYS_0B119ABC\\0" }, vgaInfo.sDevInsPath);
            Assert.Equal(new[] { "Stand-in display adapter", "Second stand-in adapter" }, vgaInfo.sDevDescs);
            Assert.Equal(new[] { "12-18-2026", "12-17-2026" }, vgaInfo.sDrvDates);
            Assert.Equal(new[] { "1.0.0.0", "1.0.0.1" }, vgaInfo.sDrvVersions);
            Assert.Equal(0x1234, vgaInfo.wVIDs[0]);
            Assert.Equal(0x9ABC, vgaInfo.wSVIDs[0]);
        }

        [Fact]
        public void StringUtil_StopsAtZero_AndOutOfRangeSlotIsEmpty()
        {
            char[] szData = { 'A', 'B', '\0', 'C', 'D', 'E' };
            // At most 4 characters are read, but reading stops at the '\0' at index 2.
            Assert.Equal("AB", StringUtil.GetString(szData, 4));
            // Slot 1 of width 3 covers indices 3 to 5.
            Assert.Equal("CDE", StringUtil.GetString(szData, 3, 1));

            long nStart = SqliteUtilTests.LogLength();
            // Slot 2 would start at index 6, past the end of the 6-character array, so it comes
            // back empty and a failure is logged instead of an exception reaching the caller.
            Assert.Equal(new[] { "AB", "CDE", "" }, StringUtil.GetStringArray(szData, 3, 3));
            Assert.Contains("[StringUtil] GetString fail:", SqliteUtilTests.LogSince(nStart));
        }

        [Fact]
        public void I2CReadChipset_ReadsChipsetTwo()
        {
            Assert.True(I2CApi.I2CReadChipset(98, 4, 100, out int nChipset));
            Assert.Equal(2, nChipset);
        }

        [Fact]
        public void SendData_WritesWholePacket()
        {
            byte[] szCmd = new byte[64];
            // The cast wraps, so at i = 15 the value 0x100 becomes 0x00 and the packet also holds
            // low byte values.
            for (int i = 0; i < szCmd.Length; i++)
                szCmd[i] = (byte)(0xF1 + i);

            Assert.True(I2CApi.SendData(0, szCmd, szCmd.Length, 0xC2, 100));
            // Convert.ToHexString gives uppercase hex with no separators, so this matches only if
            // all 64 bytes were written in order as one line.
            string sLast = File.ReadAllLines("i2c.log").Last();
            Assert.Equal(Convert.ToHexString(szCmd), sLast);
        }

        [Fact]
        public void MissingCard_FailsSendAndReadAfterRetries_AndLogs()
        {
            long nStart = SqliteUtilTests.LogLength();
            byte[] szRecv = new byte[4];

            // Index 2 is past the two cards reported, so both calls return false.
            Assert.False(I2CApi.SendData(2, new byte[64], 64));
            Assert.False(I2CApi.ReadData(2, new byte[64], 64, szRecv, szRecv.Length));
            string sLog = SqliteUtilTests.LogSince(nStart);
            Assert.Contains("[I2CApi] SendData GvWriteI2C fail", sLog);
            Assert.Contains("[I2CApi] ReadData GvReadI2C fail", sLog);
        }
    }
}
