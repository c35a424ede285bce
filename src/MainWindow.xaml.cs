/*
 * Runs the LED firmware update from a WPF window. The constructor first refuses to start while
 * another copy of this program, or a process with the other name it checks, is running. It then
 * unpacks embedded files next to the executable, reads the -s switch for silent mode and calls
 * Flashing. Flashing runs on a worker thread: it reads config.db, checks the first card's SSID and
 * the chipset over I2C, and hands off to FlashAction, which sends the IAP command sequence in
 * 64-byte packets. Every UI change goes through Dispatcher.Invoke, and in silent mode the ending
 * paths call Environment.Exit because the hidden window cannot be closed.
 */
using Gv_led_fw_update.Api;
using Gv_led_fw_update.CommonUtil;
using Gv_led_fw_update.Models.GvDisplay;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Gv_led_fw_update
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Param
        private bool _bPreFwVersion = false;
        /// <summary>
        /// Set in the constructor before Flashing starts and only read afterwards on the worker
        /// thread; the ending paths below check it and call Environment.Exit when it is true.
        /// </summary>
        private static bool _IsSilentInstall = false;
        #endregion

        #region Constructor
        public MainWindow()
        {

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            InitializeComponent();

            // The count includes this process itself, so more than one match means an earlier
            // instance is already running.
            if (Process.GetProcessesByName("Gv_led_fw_update").Length > 1)
            {
                tb_FWVersion.Text = "Firmware Version: N/A";
                tb_Content.Text = "Please wait another led fw update program finish!";
                // The message stays on screen for three seconds before the process exits, and the
                // return skips extraction and Flashing, so no files are written while the other
                // program runs.
                new Thread(() =>
                {
                    Thread.Sleep(3000);
                    Environment.Exit(0);
                }).Start();
                return;
            }

            // Any match at all blocks the start here, since this process never runs under that
            // name.
            if (Process.GetProcessesByName("Gv_lcd_fw_update").Length != 0)
            {
                tb_FWVersion.Text = "Firmware Version: N/A";
                tb_Content.Text = "Please wait another lcd fw update program finish!";
                new Thread(() =>
                {
                    Thread.Sleep(3000);
                    Environment.Exit(0);
                }).Start();
                return;
            }

            //temp file
            DisposeResource();
            

            // Element 0 is the program path, so element 1 is the first real argument; only an
            // exact, case-sensitive "-s" turns on silent mode, and anything else runs with the
            // window shown.
            string[] sCmdArgsArr = Environment.GetCommandLineArgs();
            if (sCmdArgsArr.Length > 1)
            {
                if (sCmdArgsArr[1] == "-s")
                {
                    ShowInTaskbar = false;
                    // With the window hidden and no taskbar entry, the user sees nothing in silent
                    // mode and the outcome reaches only the log.
                    Visibility = Visibility.Hidden;
                    _IsSilentInstall = true;
                }
            }

            // Must come after DisposeResource, which writes config.db and the native DLL that
            // Flashing loads from the program folder.
            Flashing();
        }
        #endregion

        #region Override Event
        /// <summary>
        /// Closing
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is always cancelled and the window only minimizes, so the process ends only
            // through one of the Environment.Exit calls.
            WindowState = WindowState.Minimized;
            e.Cancel = true;
        }
        #endregion

        #region Event
        /// <summary>
        /// Close
        /// </summary>
        private void OnClick_Close(object sender, RoutedEventArgs e)
        {
            // The button stays hidden until an update path has shown its final message, so this
            // runs only after the flashing work has stopped.
            Environment.Exit(0);
        }
        #endregion

        #region Method
        /// <summary>
        /// Starts the whole check-and-flash sequence on a separate thread so the window stays
        /// responsive through the long sleeps in FlashAction.
        /// </summary>
        private void Flashing()
        {
            try
            {
                new Thread(() =>
                {

                    //get sqlite config

                    SQLiteConnection dbConnection;
                    // The program folder plus "config" becomes config.db once ConnectToDatabase
                    // adds the extension, which is the file DisposeResource has just written.
                    if (!SqliteUtil.ConnectToDatabase(AppDomain.CurrentDomain.BaseDirectory + "config", out dbConnection))
                    {
                        Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "Flashing ConnectToDatabase fail");
                        // Controls belong to the UI thread, so the worker posts every change
                        // through Dispatcher.Invoke, which waits until the UI thread has applied
                        // it.
                        Dispatcher.Invoke(() =>
                        {
                            tb_Content.Text = "Flash fail, Connect Database fail!";
                            btn_Close.Visibility = Visibility.Visible;
                        });
                        if (_IsSilentInstall) Environment.Exit(0);
                        return;
                    }

                    // ReadInfo returns the info column of the last row in the config table, or an
                    // empty string when the table has no rows, which is taken as an object without
                    // Info; the connection is closed straight away because nothing else is read
                    // from it.
                    string sText = SqliteUtil.ReadInfo(dbConnection, "config", "info");
                    SqliteUtil.CloseDatabase(dbConnection);

                    var jObjU = sText == "" ? new JObject() : JObject.Parse(sText);

                    if (jObjU.Property("Info") == null || jObjU.Property("Info").Value.ToString() == "")
                    {
                        Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "Flashing JObject.Parse fail");
                        Dispatcher.Invoke(() =>
                        {
                            tb_Content.Text = "Flash fail, JObject Parse fail!";
                            btn_Close.Visibility = Visibility.Visible;
                        });
                        if (_IsSilentInstall) Environment.Exit(0);
                        return;
                    }
                    else try
                    {
                        // Info is parsed a second time, so its value may be either a nested object
                        // or a string that holds JSON; in both cases ToString yields text that
                        // JObject.Parse can read.
                        var jInfo = JObject.Parse(jObjU["Info"].ToString());

                        // Every key read here must exist, and the numeric ones must be plain
                        // decimal text for long.Parse and int.Parse; otherwise the catch below
                        // shows the failure.
                        string sCfgFWVersion = jInfo["FW_Ver"].ToString();
                        string sCfgFWFile = jInfo["FW_File"].ToString();
                        string sNeedReStart = jInfo["NeedReStart"].ToString();
                        // Upper-casing the configured SSID matches the upper-case hex built from
                        // the card below, so "04a1" and "04A1" in the config both match.
                        string sCfgFWSsid = jInfo["Model_SSID"].ToString().ToUpper();
                        // Must equal the firmware file's byte length exactly, or FlashAction stops
                        // before sending anything.
                        long lCfgFWFileSize = long.Parse(jInfo["FW_FileSize"].ToString());
                        int nIAP_CODE_SIZE = int.Parse(jInfo["IAP_CODE_SIZE"].ToString());
                        int nIAP_ADDRESS = int.Parse(jInfo["IAP_ADDRESS"].ToString());
                        int nAP_ADDRESS = int.Parse(jInfo["AP_ADDRESS"].ToString());
                        int nAP_DataSize = int.Parse(jInfo["AP_DataSize"].ToString());
                        int nI2C_Speed = int.Parse(jInfo["I2C_Speed"].ToString());
                        //get card info

                        if (!GvDisplayApi.Free())
                        {
                            Common.LogUtil.Error("MainWindow", "GvDisplayApi Free fail");
                            Dispatcher.Invoke(() =>
                            {
                                tb_Content.Text = "Flash fail, gpu driver init fail !";
                                btn_Close.Visibility = Visibility.Visible;
                            });
                            if (_IsSilentInstall) Environment.Exit(0);
                            return;
                        }

                        if (!GvDisplayApi.Init())
                        {
                            Common.LogUtil.Error("MainWindow", "GvDisplayApi Init fail");
                            Dispatcher.Invoke(() =>
                            {
                                tb_Content.Text = "Flash fail, gpu driver init fail !";
                                btn_Close.Visibility = Visibility.Visible;
                            });
                            if (_IsSilentInstall) Environment.Exit(0);
                            return;
                        }

                        GVDISP_VGA_INFO vgaInfo = new GVDISP_VGA_INFO();
                        vgaInfo.Alloc();
                        // GvGetVgaInfo returns 0 on success; a non-zero code and a count of zero
                        // cards give the same message, so the SSID check below always has a filled
                        // entry 0.
                        if (Invoke.GvDisplayDll.GvGetVgaInfo(ref vgaInfo) != 0 || vgaInfo.nNumCards <= 0)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                tb_Content.Text = "Flash fail, gpu driver init fail !";
                                btn_Close.Visibility = Visibility.Visible;
                            });
                            if (_IsSilentInstall) Environment.Exit(0);
                            return;
                        }
                        //check SSID
                        if (vgaInfo.nNumCards > 0)
                        {
                            // Only the first card is compared. Example: SSID 0x4A1 formats as
                            // "4a1", pads to "04a1" and becomes "04A1", which must equal
                            // Model_SSID exactly.
                            var sSSID = vgaInfo.wSSIDs[0].ToString("x").PadLeft(4, '0').ToUpper();
                            if (!sCfgFWSsid.Equals(sSSID))
                            {
                                Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "Flash fail,card SSID not match!");
                                Dispatcher.Invoke(() =>
                                {
                                    tb_Content.Text = "Flash fail,card SSID not match!";
                                    btn_Close.Visibility = Visibility.Visible;
                                });
                                if (_IsSilentInstall) Environment.Exit(0);
                                return;
                            }
                        }

                        // The version is shown only after the card has passed the SSID check.
                        Dispatcher.Invoke(() =>
                        {
                            tb_FWVersion.Text = "Firmware Version: F" + sCfgFWVersion;
                        });
                        //check I2C
                        int nChipset = 0;
                        // Reads the chipset over I2C using the AP address and the configured data
                        // size and speed; the update goes on only when the value read is 2.
                        I2CApi.I2CReadChipset(nAP_ADDRESS, nAP_DataSize, nI2C_Speed, out nChipset);
                        if (nChipset != 2)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                tb_Content.Text = "Flash fail, chipset not match !";
                                btn_Close.Visibility = Visibility.Visible;
                            });
                            if (_IsSilentInstall) Environment.Exit(0);
                            return;
                        }

                        //flash action
                        if (!FlashAction(nAP_ADDRESS, nIAP_ADDRESS, sCfgFWFile, lCfgFWFileSize, sNeedReStart)) return;

                        // FlashAction has already shown its own failure, so a false result ends
                        // the thread before this point; after a success, a short pause comes
                        // before the finish message.
                        Thread.Sleep(200);
                        Dispatcher.Invoke(() =>
                        {
                            // A NeedReStart value of "1" adds the power-cycle request; any other
                            // value ends the message with "!".
                            tb_Content.Text = "Update Finish" + (sNeedReStart == "1" ? ", please power off the computer and turn it on again!" : "!");
                            btn_Close.Visibility = Visibility.Visible;
                        });
                    }
                    catch (Exception e)
                    {
                        Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "Flashing fail:" + e.Message);
                        Dispatcher.Invoke(() =>
                        {
                            tb_Content.Text = "Flash fail, exception occurred!";
                            btn_Close.Visibility = Visibility.Visible;
                        });
                    }
                    // Reached after the success message or the catch above; in silent mode the
                    // process ends here.
                    if (_IsSilentInstall) Environment.Exit(0);

                }).Start();
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "Flashing fail:" + e.Message);
            }

        }

        /// <summary>
        /// Checks the firmware file, then drives the controller through four commands in order:
        /// enter IAP, erase, write the blocks, run. Each command is a 64-byte packet sent with the
        /// same SendData arguments, and the fixed sleeps set the timing the device sees between
        /// stages. Returns true only after the run command is accepted; every false path has
        /// already logged and shown a message.
        /// </summary>
        private bool FlashAction(int nAP_Address, int nIAP_Address, string sCfgFWFile, long lCfgFWFileSize, string sNeedReStart)
        {
            try
            {
                // The file name from the config is taken relative to the program folder.
                var fwPath = AppDomain.CurrentDomain.BaseDirectory + sCfgFWFile;
                if (!File.Exists(fwPath))
                {
                    Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "FlashAction fail, firmware file not found!");
                    Dispatcher.Invoke(() =>
                    {
                        tb_Content.Text = "Flash fail, firmware file not found!";
                        btn_Close.Visibility = Visibility.Visible;
                    });
                    if (_IsSilentInstall) Environment.Exit(0);
                    return false;
                }

                var fileInfo = new FileInfo(fwPath);
                // Example: a FW_FileSize of 1000 with a 999-byte file stops here.
                if (fileInfo.Length != lCfgFWFileSize)
                {
                    Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "FlashAction fail,firmware size not match!");
                    Dispatcher.Invoke(() =>
                    {
                        tb_Content.Text = "Flash fail,firmware size not match!";
                        btn_Close.Visibility = Visibility.Visible;
                    });
                    if (_IsSilentInstall) Environment.Exit(0);
                    return false;
                }

                // Step 1: Enter IAP mode
                byte[] iapCmd = new byte[64];
                iapCmd[0] = 0xFF;  // CMD_GOTO_IAP
                iapCmd[1] = 0x01;  // Parameter
                // A failed send is only logged, and the sequence still moves on to the erase
                // command.
                if (!I2CApi.SendData(0, iapCmd, iapCmd.Length, 0xC2, 100))
                {
                    Common.LogUtil.Error("I2CApi", "GoTo IAP SendData fail");
                }
                Thread.Sleep(500);  // Wait for IAP mode entry

                // Step 2: Send erase command
                byte[] eraseCmd = new byte[64];
                eraseCmd[0] = 0xF0;  // CMD_IAP_CODE_ERASE
                eraseCmd[1] = 0x01;  // Parameter

                // Unlike the IAP command, a failed erase ends the update.
                if (!I2CApi.SendData(0, eraseCmd, eraseCmd.Length, 0xC2, 100))
                {
                    Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "FlashAction fail, erase APROM fail!");
                    Dispatcher.Invoke(() =>
                    {
                        tb_Content.Text = "Flash fail, erase APROM fail!";
                        btn_Close.Visibility = Visibility.Visible;
                    });
                    if (_IsSilentInstall) Environment.Exit(0);
                    return false;
                }

                // Wait for flash erase to complete
                Thread.Sleep(10000);

                // Step 3: Read and send firmware data
                byte[] firmwareData = File.ReadAllBytes(fwPath);
                // Each packet carries 56 firmware bytes, so the block count rounds up: a 1000-byte
                // file gives ceil(1000/56) = 18 blocks, and the last one holds 1000 - 17*56 = 48
                // bytes.
                int totalBlocks = (int)Math.Ceiling((double)firmwareData.Length / 56);
                int sentBlocks = 0;

                // Update UI to show erase completed
                Dispatcher.Invoke(() =>
                {
                    tb_Content.Text = "Erasing APROM completed, starting firmware transfer...";
                });

                for (int blockIndex = 0; blockIndex < totalBlocks; blockIndex++)
                {
                    // Each block gets a fresh packet filled with 0xFF, so the unused tail of a
                    // short last block goes out as 0xFF rather than zeros.
                    byte[] dataCmd = new byte[64];

                    // Initialize all to 0xFF first (padding)
                    for (int i = 0; i < dataCmd.Length; i++)
                        dataCmd[i] = 0xFF;

                    dataCmd[0] = 0xF1;  // CMD_IAP_CODE_WRITE
                    dataCmd[1] = 0x01;  // Parameter

                    // Calculate block parameters
                    int offset = blockIndex * 56;
                    int remainingData = firmwareData.Length - offset;
                    // Only the last block can be shorter than 56 bytes; with 1000 bytes, block 17
                    // starts at 952 and copies 48 bytes, leaving packet bytes 56 to 63 at 0xFF.
                    int blockSize = Math.Min(56, remainingData);

                    // Set firmware size (4 bytes)
                    dataCmd[2] = (byte)((firmwareData.Length >> 24) & 0xFF);
                    // Bytes 2 to 5 hold the total file length in every packet, most significant
                    // byte first; 1000 (0x000003E8) gives 00 00 03 E8.
                    dataCmd[3] = (byte)((firmwareData.Length >> 16) & 0xFF);
                    dataCmd[4] = (byte)((firmwareData.Length >> 8) & 0xFF);
                    dataCmd[5] = (byte)(firmwareData.Length & 0xFF);

                    // Set block index (2 bytes)
                    dataCmd[6] = (byte)((blockIndex >> 8) & 0xFF);
                    // Bytes 6 and 7 hold the block index high byte first, so indexes run from 0 to
                    // 65535; block 300 (0x012C) gives 01 2C. With these 8 header bytes, the 56
                    // data bytes fill the 64-byte packet exactly.
                    dataCmd[7] = (byte)(blockIndex & 0xFF);

                    // Copy firmware data
                    Array.Copy(firmwareData, offset, dataCmd, 8, blockSize);

                    // Send with retry
                    bool sendSuccess = false;
                    // Up to three attempts, with a 50 ms pause after each failure; a third failure
                    // ends the update and reports the failing block's index.
                    for (int retry = 0; retry < 3; retry++)
                    {
                        if (I2CApi.SendData(0, dataCmd, dataCmd.Length, 0xC2, 100))
                        {
                            sendSuccess = true;
                            break;
                        }
                        Thread.Sleep(50);
                    }

                    if (!sendSuccess)
                    {
                        Common.LogUtil.Error("Gv_led_fw_update.MainWindow",
                            $"FlashAction fail, send block {blockIndex} fail!");
                        Dispatcher.Invoke(() =>
                        {
                            tb_Content.Text = $"Flash fail, send block {blockIndex} fail!";
                            btn_Close.Visibility = Visibility.Visible;
                        });
                        if (_IsSilentInstall) Environment.Exit(0);
                        return false;
                    }

                    sentBlocks++;

                    // Update progress every 10 blocks
                    if (blockIndex % 10 == 0 || blockIndex == totalBlocks - 1)
                    {
                        // Shown after block 0, every tenth block and the last one. For 18 blocks:
                        // after block 0, sentBlocks is 1, so 1/18*100 = 5.55 truncates to 5%; the
                        // last block reports 18/18 = 100%.
                        int progress = (int)((double)sentBlocks / totalBlocks * 100.0);
                        // Invoke is synchronous, so the lambda reads sentBlocks before the loop
                        // changes it again.
                        Dispatcher.Invoke(() =>
                        {
                            tb_Content.Text = $"Transferring firmware... {progress}% ({sentBlocks}/{totalBlocks} blocks)";
                        });
                    }

                    // Delay between blocks
                    Thread.Sleep(100);
                }

                // Step 4: Run APROM
                Thread.Sleep(500);  // Final delay before reset

                // Sent after the last block and a 500 ms pause. With a 100 ms pause after every
                // block, 18 blocks add about 1.8 s to the 10 s erase wait.
                byte[] runCmd = new byte[64];
                runCmd[0] = 0xF2;  // CMD_IAP_CODE_RUN
                runCmd[1] = 0x01;  // Parameter

                // A failure here still returns false, even though every block has been written.
                if (!I2CApi.SendData(0, runCmd, runCmd.Length, 0xC2, 100))
                {
                    Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "FlashAction fail, run APROM fail!");
                    Dispatcher.Invoke(() =>
                    {
                        tb_Content.Text = "Flash fail, run APROM fail!";
                        btn_Close.Visibility = Visibility.Visible;
                    });
                    if (_IsSilentInstall) Environment.Exit(0);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a failed file read, ends here with the same
                // message-and-exit handling as the other failures.
                Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "FlashAction fail:" + e.Message);
                Dispatcher.Invoke(() =>
                {
                    tb_Content.Text = "Flash fail, exception occurred!";
                    btn_Close.Visibility = Visibility.Visible;
                });
                if (_IsSilentInstall) Environment.Exit(0);
                return false;
            }
        }

        /// <summary>
        /// Copies each named embedded resource into the program folder, and File.Create truncates
        /// any existing file of the same name. A name with no embedded resource is skipped. The
        /// first exception stops the remaining copies and is only logged, so the constructor still
        /// goes on to Flashing.
        /// </summary>
        private void DisposeResource()
        {
            try
            {
                string[] resources = { "M2003-AP.bin", "config.db", "GvDisplayA.dll", "GvDisplay.dll", "GvIntelI2C.dll", "Newtonsoft.Json.dll", "SQLite.Interop.dll", "System.Data.SQLite.dll", "msvcp140.dll", "vcruntime140_1.dll", "vcruntime140.dll" };
                for (int i = 0; i < resources.Length; i++)
                {
                    // The pack URI points at the resource folder inside this assembly, and the
                    // null check skips names that have nothing embedded.
                    var resource = Application.GetResourceStream(new Uri($"pack://application:,,,/Gv_led_fw_update;component/resource/{resources[i]}"));
                    if (resource == null)
                    {
                        continue;
                    }
                    using (var fileStream = resource.Stream)
                    using (var newFile = File.Create(AppDomain.CurrentDomain.BaseDirectory + resources[i]))
                    {
                        fileStream.CopyTo(newFile);
                    }
                }
            }
            catch (Exception e)
            {
                Common.LogUtil.Error("Gv_led_fw_update.MainWindow", "DisposeResource fail:" + e.Message);
            }
        }
        #endregion
    }
}
