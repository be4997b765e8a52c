/*
 * The window's UART download mode through XModem, beside the settings it shows from the device profile and
 * rebuilds from the grid, the serial port, and the Erase and Read buttons (USB and UART).
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Ports;
using System.ComponentModel;
using Microsoft.Win32.SafeHandles;

using Newtonsoft.Json;

namespace ImageTool
{
    public partial class ImageTool : Form, DownloadInterface, AlarmInterface
    {
        /// <summary>
        /// Pushes the current device profile and runtime settings into the window. It sets the
        /// title, runs the settings adjustment and, for the two advanced chips, reads the
        /// encryption ini file. It then picks the serial port and, if the port is closed, sets its
        /// parameters. It also fills the erase fields and the download grid, and shows or enables
        /// menus, buttons and tabs to match the expert level, the flash type and the chip family.
        /// </summary>
        private void PostUpdate(bool reload)
        {
            // Becomes true only when the saved port name matches an entry in the COM list; while
            // it stays false, the first list entry is used instead.
            bool rc = false;
            bool isChipAmebaZ = IsChipAmebaZ();
            bool isChipAmebaD = IsChipAmebaD();
            // The Generate, Encrypt and Security tabs are shown only when this is true, that is,
            // for either of the two advanced chip families.
            bool adv = isChipAmebaZ || isChipAmebaD;

            UpdateTitle();

            AdjustRtSettings(reload);

            if (adv)
            {
                ReadEncryptIniFile();
            }

            // Port settings are changed only while the port is closed, so a refresh during a
            // running transfer leaves the open port's name and baud rate alone.
            if (!Download_IsSerialPortOpen())
            {
                try
                {
                    if (!String.IsNullOrEmpty(mRtSettings.ComPort))
                    {
                        // Compares the full text of each list entry with the saved name, and maps
                        // the matching entry to the real port name that the serial port object
                        // needs.
                        for (int i = 0; i < comboBox_COM.Items.Count; i++)
                        {
                            if (String.Equals(comboBox_COM.Items[i].ToString(), mRtSettings.ComPort))
                            {
                                comboBox_COM.SelectedIndex = i;
                                serialPort1.PortName = HwInfoUtils.GetSerialPortName(mRtSettings.ComPort);

                                rc = true;
                                break;
                            }
                        }
                    }
                    // When the saved port is absent (or none was saved) and the list is not empty,
                    // the first entry is chosen and written back into the runtime settings. The
                    // next rebuild then sees that same port. With an empty list, the port name is
                    // left unchanged.
                    if (!rc && comboBox_COM.Items.Count > 0)
                    {
                        comboBox_COM.SelectedIndex = 0;
                        serialPort1.PortName = HwInfoUtils.GetSerialPortName(comboBox_COM.Text);
                        mRtSettings.ComPort = comboBox_COM.Text;
                    }
                    // The port opens at the flash loader baud rate, while the baud combo shows the
                    // log baud rate. Rebuilding later copies the combo value into the runtime
                    // settings and the device profile as the log baud rate.
                    serialPort1.BaudRate = mDeviceProfile.FloaderBaudrate;
                    serialPort1.Parity = Parity.None;
                    serialPort1.StopBits = StopBits.One;
                    serialPort1.DataBits = 8;
                    comboBox_Baudrate.Text = mDeviceProfile.LogBaudrate.ToString();
                }
                catch (Exception ex)
                {
                    // Any failure here, such as a port name the serial port rejects, only raises a
                    // warning, and the rest of the window update still runs.
                    HandleAlarm(AlarmLevel.Warning, "Fail to update serial port configurations: " + ex.Message);
                }
            }

            // XModem init baudrate settings
            mXModem.SetInitBaud(mDeviceProfile.FloaderBaudrate);

            // settings for Erase and Read
            textBox_EraseAddr.Text = string.Format("0x{0:X8}", mRtSettings.EraseAddr);
            textBox_EraseSize.Text = mRtSettings.EraseSizeKB.ToString();

            UpdateDownloadGridView();

            // An expert level of 0 hides both the advanced menu and the Read button. Any other
            // value shows the menu. Only the exact AdvancedFeatureKey value makes Read visible;
            // other non-zero values leave its visibility as it already was.
            if (mRtSettings.ExpertMode == 0)
            {
                advancedToolStripMenuItem.Visible = false;
                button_Read.Visible = false;
            }
            else
            {
                advancedToolStripMenuItem.Visible = true;
                if (mRtSettings.ExpertMode == AdvancedFeatureKey)
                {
                    button_Read.Visible = true;
                }
            }

            // The menu check mark mirrors the boot setting: any boot configuration other than
            // DEFAULT shows as checked. Rebuilding maps the check mark back to BOOT or DEFAULT.
            toolStripMenuItem_ResetAfterDownload.Checked = mRtSettings.BootConfig != (int)PrivevioBootCfg.DEFAULT;

            // A check mark here means a remembered choice exists. It is shown whenever the stored
            // protection handling is anything other than the prompt value.
            rememberFlashProtectionProcessForDownloadToolStripMenuItem.Checked = mRtSettings.FlashProtectionProcessForDownload != RtSettings.FlashProtectionProcessPrompt;
            rememberFlashProtectionProcessForEraseToolStripMenuItem.Checked = mRtSettings.FlashProtectionProcessForErase != RtSettings.FlashProtectionProcessPrompt;

            ShowTabPage(tabPage_Generate, adv);
            ShowTabPage(tabPage_Encrypt, adv);
            ShowTabPage(tabPage_Security, adv);

            // NAND profiles enable the two NAND menus and disable the NOR status register menu;
            // every other flash type gets the reverse. buttons_cmd applies the same split while
            // commands run.
            if (mDeviceProfile.Flash == PrivevioFlashType.NAND)
            {
                nandFlashBadBlockManagementToolStripMenuItem.Enabled = true;
                nandFlashStatusRegisterAccessToolStripMenuItem.Enabled = true;
                norFlashStatusRegisterAccessToolStripMenuItem.Enabled = false;
            }
            else
            {
                nandFlashBadBlockManagementToolStripMenuItem.Enabled = false;
                nandFlashStatusRegisterAccessToolStripMenuItem.Enabled = false;
                norFlashStatusRegisterAccessToolStripMenuItem.Enabled = true;
            }

            // The security image address text and the enabled state of the system data group and
            // the IV box depend on the chip family. The system data group changes only when the
            // first generate type is selected. For other chips these controls are left untouched.
            if (isChipAmebaZ)
            {
                textBox_SecurityImageAddr.Text = "08000000";
                if (comboBox_GenerateType.SelectedIndex == 0)
                {
                    groupBox_AdvSysDataGen.Enabled = true;
                }
                textBox_IV.Enabled = false;
            }
            else if (isChipAmebaD)
            {
                textBox_SecurityImageAddr.Text = "08004000";
                if (comboBox_GenerateType.SelectedIndex == 0)
                {
                    groupBox_AdvSysDataGen.Enabled = false;
                }
                // The IV box is enabled only in the second encryption mode; any other selection
                // index leaves it as it was.
                if (comboBox_EncMode.SelectedIndex == 0)
                {
                    // ecb
                    textBox_IV.Enabled = false;
                }
                else if (comboBox_EncMode.SelectedIndex == 1)
                {
                    // cbc
                    textBox_IV.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the runtime settings and the device profile from the window controls and the
        /// image grid. It works on copies, so an error part way through leaves the live objects as
        /// they were. It returns true only if every non-empty row parses. The out flags report
        /// which object differed from its old value and was replaced, so callers can save only what
        /// changed.
        /// </summary>
        private bool RebuildDeviceProfileAndRtSettings(
            out bool deviceProfileChanged, out bool rtSettingsChanged
        )
        {
            int temp_value = 0;
            bool ok = false;
            int baudrate = Convert.ToInt32(comboBox_Baudrate.Text);
            // Copy constructors are used so that edits land on scratch objects; the live fields
            // are swapped only after the comparison at the end.
            RtSettings rtSettings = new RtSettings(mRtSettings);
            PrivevioDeviceProfile deviceProfile = new PrivevioDeviceProfile(mDeviceProfile);
            ImageInfoList images = new ImageInfoList();
            RtImageInfoList rtImages = new RtImageInfoList();

            deviceProfileChanged = false;
            rtSettingsChanged = false;

            try
            {
                // Rebuild RtSettings
                rtSettings.ComPort = comboBox_COM.Text;
                rtSettings.Baudrate = baudrate;
                try
                {
                    // Base-16 conversion also accepts a leading "0x", so the "0x{0:X8}" text that
                    // PostUpdate writes parses back to the same value.
                    rtSettings.EraseAddr = Convert.ToUInt32(textBox_EraseAddr.Text, 16);
                }
                catch
                {
                    HandleAlarm(
                        AlarmLevel.Warning,
                        "Invalid erase address: " + textBox_EraseAddr.Text);
                    rtSettings.EraseAddr = DefaultEraseAddr;
                }
                // A size that is not an integer falls back to the default with no alarm, unlike
                // the address above.
                if (Int32.TryParse(textBox_EraseSize.Text, out temp_value))
                {
                    rtSettings.EraseSizeKB = temp_value;
                }
                else
                {
                    rtSettings.EraseSizeKB = DefaultEraseSizeKB;
                }

                rtSettings.BootConfig = (toolStripMenuItem_ResetAfterDownload.Checked ?
                    (int)PrivevioBootCfg.BOOT
                    : (int)PrivevioBootCfg.DEFAULT);

                // Rebuild DeviceProfile
                deviceProfile.LogBaudrate = baudrate;

                // Each grid row becomes one ImageInfo for the device profile and one RtImageInfo
                // for the runtime settings, added in the same order. Both lists therefore stay
                // index-aligned with each other and with the grid.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    ImageInfo imageInfo = new ImageInfo();
                    RtImageInfo rtImageInfo = new RtImageInfo();

                    // A row is skipped only when its name, start address and end address are all
                    // null, such as the grid's blank new-row line. Any one of them filled makes
                    // the row count, and then all three are required.
                    if (row.Cells[ImageDownloadTableColumnIndexImageName].Value != null     ||
                        row.Cells[ImageDownloadTableColumnIndexStartAddress].Value != null  ||
                        row.Cells[ImageDownloadTableColumnIndexEndAddress].Value != null
                        )
                    {
                        // The Enabled cell is cast straight to bool, so a row that counts must
                        // hold a real bool there.
                        rtImageInfo.Enabled = (bool)row.Cells[ImageDownloadTableColumnIndexEnabled].Value;
                        if (row.Cells[ImageDownloadTableColumnIndexImagePath].Value == null ||
                            String.IsNullOrEmpty(row.Cells[ImageDownloadTableColumnIndexImagePath].Value.ToString()))
                        {
                            // An empty path is stored as null rather than as an empty string.
                            rtImageInfo.ImagePath = null;
                        }
                        else
                        {
                            rtImageInfo.ImagePath = row.Cells[ImageDownloadTableColumnIndexImagePath].Value.ToString();
                        }

                        // A missing name stops the whole rebuild. The message numbers rows from 1,
                        // so the third grid row is reported as IMG3.
                        if (row.Cells[ImageDownloadTableColumnIndexImageName].Value == null ||
                            String.IsNullOrEmpty(row.Cells[ImageDownloadTableColumnIndexImageName].Value.ToString()))
                        {
                            HandleAlarm(
                                AlarmLevel.Error,
                                "No image name specified for IMG{0}",
                                row.Index + 1);
                            return ok;
                        }
                        else
                        {
                            imageInfo.ImageName = row.Cells[ImageDownloadTableColumnIndexImageName].Value.ToString();
                        }

                        try
                        {
                            // When the cell is null, calling ToString throws and the catch below
                            // treats it like empty text, reporting a missing address rather than
                            // an invalid one. Text that is not hex, for example "8000G", is
                            // reported as invalid.
                            imageInfo.StartAddress = Convert.ToUInt32(row.Cells[ImageDownloadTableColumnIndexStartAddress].Value.ToString(), 16);
                        }
                        catch
                        {
                            if (row.Cells[ImageDownloadTableColumnIndexStartAddress].Value == null ||
                                String.IsNullOrEmpty(row.Cells[ImageDownloadTableColumnIndexStartAddress].Value.ToString()))
                            {
                                HandleAlarm(
                                    AlarmLevel.Error,
                                    "No start address specified for {0}",
                                    imageInfo.ImageName);
                            }
                            else
                            {
                                HandleAlarm(
                                    AlarmLevel.Error,
                                    "Invalid start address {0} for {1}",
                                    row.Cells[ImageDownloadTableColumnIndexStartAddress].Value.ToString(),
                                    imageInfo.ImageName);
                            }
                            return ok;
                        }

                        try
                        {
                            imageInfo.EndAddress = Convert.ToUInt32(row.Cells[ImageDownloadTableColumnIndexEndAddress].Value.ToString(), 16);
                        }
                        catch
                        {
                            if (row.Cells[ImageDownloadTableColumnIndexEndAddress].Value == null ||
                                String.IsNullOrEmpty(row.Cells[ImageDownloadTableColumnIndexEndAddress].Value.ToString()))
                            {
                                HandleAlarm(
                                    AlarmLevel.Error,
                                    "No end address specified for {0}",
                                    imageInfo.ImageName);
                            }
                            else
                            {
                                HandleAlarm(
                                    AlarmLevel.Error,
                                    "Invalid end address {0} for {1}",
                                    row.Cells[ImageDownloadTableColumnIndexEndAddress].Value.ToString(),
                                    imageInfo.ImageName);
                            }
                            return ok;
                        }

                        // NAND profiles always get a full erase, whatever the grid checkbox says.
                        if (mDeviceProfile.Flash == PrivevioFlashType.NAND)
                        {
                            imageInfo.FullErase = true;
                        }
                        else
                        {
                            imageInfo.FullErase = (bool)row.Cells[ImageDownloadTableColumnIndexFullErase].Value;
                        }

                        // The image description is taken from the tooltip of the name cell, not
                        // from a separate column.
                        imageInfo.Description = String.Copy(row.Cells[ImageDownloadTableColumnIndexImageName].ToolTipText);

                        images.Add(imageInfo);
                        rtImages.Add(rtImageInfo);
                    }
                }
                // The image lists are replaced only after every row has parsed, so an early return
                // above never leaves half-filled lists in the copies.
                deviceProfile.Images.Clear();
                deviceProfile.Images.AddRange(images);
                rtSettings.Images.Clear();
                rtSettings.Images.AddRange(rtImages);

                // Each live object is replaced only when Equals reports a difference, and the
                // matching out flag is raised. The old image list is cleared before the new copy
                // is assigned.
                if (!mDeviceProfile.Equals(deviceProfile))
                {
                    deviceProfileChanged = true;
                    mDeviceProfile.Images.Clear();
                    mDeviceProfile = new PrivevioDeviceProfile(deviceProfile);
                }
                if (!mRtSettings.Equals(rtSettings))
                {
                    rtSettingsChanged = true;
                    mRtSettings.Images.Clear();
                    mRtSettings = new RtSettings(rtSettings);
                }

                // Only reached when every row parsed; any exception in between is turned into an
                // error alarm and a false return.
                ok = true;
            }
            catch (Exception ex)
            {
                HandleAlarm(
                    AlarmLevel.Error, 
                    "Fail to rebuild device profile: " + ex.Message
                    );
            }

            return ok;
        }

        /// <summary>
        /// Sends one image file to the device over XModem in chunks of up to 1024 bytes, starting
        /// at the given hex address. It returns the last result from startTrans (negative on
        /// failure) or 0 for an empty file. A size of 0 means everything from offset to the end of
        /// the file. Log and progress output are suppressed when the name is exactly "Floader".
        /// </summary>
        private int Tx_Data(string image_path, string image_addr, string image_name, long offset, long size)
        {
            int rc = 0;
            byte[] data = new byte[1024];
            int length = 0;
            long txSum = 0;
            long fileSize;
            bool isFloader = (image_name == "Floader");

            using (Stream stream = File.Open(image_path, FileMode.Open, FileAccess.Read))
            {

                // The address arrives as hex text and is parsed here. download_images formats the
                // loader address with "X" for this call and passes grid text for the images.
                uint address = Convert.ToUInt32(image_addr, 16);


                if (!isFloader)
                {
                    Download_UpdateLog(image_name + " download...\n");
                    UpdateProgressLabel(image_name + ":");
                }
                {
                    if (offset != 0)
                    {
                        stream.Seek(offset, SeekOrigin.Begin);
                    }
                    fileSize = stream.Length;
                    // Example: a 3000-byte file with offset 0 and size 0 gives size 3000, so the
                    // chunks sent are 1024, 1024 and 952 bytes.
                    if (size == 0)
                        size = fileSize - offset;

                    txSum = 0;
                    // A read can return fewer than 1024 bytes; only the returned length is passed
                    // on, and the loop ends when a read returns 0.
                    length = stream.Read(data, 0, 1024);
                    while (length > 0)
                    {
                        // Each chunk carries the target address for its first byte, so the device
                        // places chunks without relying on order alone.
                        rc = mXModem.startTrans(data, length, true, address);
                        if (rc < 0)
                        {
                            // On failure the loop stops at once, and the negative code is what
                            // this method returns.
                            break;
                        }
                        txSum += length;
                        if (!isFloader)
                        {
                            // Progress is measured against the whole file length. For the
                            // 3000-byte example the steps are 34, 68 and 100 percent.
                            UpdateProgress((int)(100 * txSum / fileSize));
                        }
                        // Stops once the bytes sent reach the requested size, even if the file has
                        // more data after it.
                        if (txSum >= size)
                        {
                            Console.WriteLine("txSum:{0}, size:{1}", txSum, size);
                            break;
                        }
                        // Moves the address past the bytes just sent. In the 3000-byte example, a
                        // start of 0x8000000 gives chunk addresses 0x8000000, 0x8000400 and
                        // 0x8000800.
                        address += (uint)length;
                        length = stream.Read(data, 0, 1024);
                    }
                }
                if (!isFloader)
                {
                    if (rc < 0)
                    {
                        Download_UpdateLog("ERROR: " + image_name + " download fail!\n");
                    }
                    else
                    {
                        Download_UpdateLog(image_name + " download done.\n");
                    }
                }

                stream.Close();
            }

            return rc;
        }

        /// <summary>
        /// Waits at least the given number of milliseconds. For 100 ms or more it first sleeps for
        /// the time minus 50 ms, then spins on a stopwatch for the rest; shorter waits only spin.
        /// Example: 100 sleeps 50 ms and spins until 100 ms have passed since the start.
        /// </summary>
        private void AccurateWait(int millisecs)
        {
            Stopwatch sw = Stopwatch.StartNew();

            if (millisecs >= 100)
            {
                Thread.Sleep(millisecs -50);
            }
            do
            {
            } while (sw.ElapsedMilliseconds < millisecs);
        }

        /// <summary>
        /// Puts the device into UART download mode. At the loader baud rate, it counts any 0x15
        /// bytes already waiting. If none are seen, it switches to the log baud rate and sends ESC
        /// plus CRLF, then (on the second chip family) an extra register write, then the reboot
        /// command. It returns 1 whether or not commands were sent, and -1 only if a serial call
        /// throws.
        /// </summary>
        private int EnterUartDownloadMode()
        {
            byte loguart_enter_dm = 0;
            bool is_chip_ameba_d = IsChipAmebaD();

            try
            {
                // check download server
                switch_baudrate_to(mDeviceProfile.FloaderBaudrate);
                // Gives the device 100 ms at the new baud rate to send bytes before the input
                // buffer is drained.
                AccurateWait(100);
                // Drains every byte already received and counts those equal to 0x15; other bytes
                // are discarded.
                while (serialPort1.BytesToRead != 0)
                {
                    if (((byte)serialPort1.ReadByte()) == 0x15)
                    {
                        loguart_enter_dm++;
                    }
                }

                // A zero count is taken to mean the device is not yet waiting for a download, so
                // the entry commands are sent at the log console's baud rate.
                if (loguart_enter_dm == 0)
                {
                    // enter download server
                    switch_baudrate_to(mDeviceProfile.LogBaudrate);
                    string command = String.Format("{0}\r\n", (char)(0x1b));
                    serialPort1.Write(command);
                    AccurateWait(20);

                    // Ameba-D Burn: branch external loader to Burn Loader
                    if (is_chip_ameba_d)
                    {
                        serialPort1.Write("EW 0x480003C0 0x200\r\n");
                        Thread.Sleep(20);
                    }

                    // reboot to uart download mode
                    serialPort1.Write("reboot uartburn\r\n");
                    // After these writes the port stays at the log baud rate; callers switch back
                    // to the loader baud rate before the handshake.
                    AccurateWait(20);
                }
            }
            catch (Exception)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Reads NOR status register 1 through XModem and reports the flash as locked when any
        /// block protect bit in the mask is set. The raw register byte is returned as protection,
        /// so it can be written back later. It returns the driver's positive result on success and
        /// -1 on any failure, with both out values left at 0 and false.
        /// </summary>
        private int XModem_CheckFlashLock(out bool isLocked, out byte protection)
        {
            int rc = -1;
            byte data = 0;

            protection = 0;
            isLocked = false;

            if ((rc = mXModem.ReadStatusRegister(ref data, FlashUtils.NOR_CMD_READ_STATUS_REGISTER1, 1)) > 0)
            {
                protection = data;
                if ((protection & FlashUtils.NOR_STATUS_REGISTER1_BP_MASK) != 0)
                {
                    // Block Protect Bits are not all-zero.
                    isLocked = true;
                }
            }
            else
            {
                rc = -1;
            }

            return rc;
        }

        /// <summary>
        /// Checks flash block protection and handles it according to the stored choice for erase or
        /// for download. The prompt value asks the user. Unlock clears the register and sets
        /// needUnlock, so the caller must later write protection back. Abort returns -1. Any other
        /// value only logs a warning and continues. It returns 1 when the operation may go ahead,
        /// and a negative code otherwise.
        /// </summary>
        private int XModem_CheckAndProcessFlashLock(bool isErase, out bool needUnlock, out byte protection)
        {
            int rc = -1;
            bool isLocked = false;
            int flashProtectionProcess = (isErase ?
                mRtSettings.FlashProtectionProcessForErase : mRtSettings.FlashProtectionProcessForDownload);

            needUnlock = false;
            protection = 0;

            rc = XModem_CheckFlashLock(out isLocked, out protection);
            if (rc < 0)
            {
                Download_UpdateLog("ERROR: Flash protection check fail!\n");
                return rc;
            }

            // An unlocked flash skips all handling and returns 1, with needUnlock false and
            // protection holding the register value read.
            if (isLocked)
            {
                Download_UpdateLog("WARNING: Flash block protection detected!\n");

                if (flashProtectionProcess == RtSettings.FlashProtectionProcessPrompt)
                {
                    // The user's answer is used only for this run; the stored setting is not
                    // changed here.
                    flashProtectionProcess = ConfirmFlashProtectionProcess(protection, isErase);
                }

                if (flashProtectionProcess == RtSettings.FlashProtectionProcessUnlock)
                {
                    needUnlock = true;
                    Download_UpdateLog("Remove the flash block protection...\n");
                    // Unlocking writes 0 to status register 1, which clears every protect bit,
                    // including any non-protection bits in that byte.
                    rc = XModem_UnlockFlash();
                    if (rc < 0)
                    {
                        Download_UpdateLog(String.Format("ERROR: Fail to remove the flash block protection ({0})!\n", rc));
                        return rc;
                    }
                }
                else if (flashProtectionProcess == RtSettings.FlashProtectionProcessAbort)
                {
                    Download_UpdateLog("WARNING: Operation aborted for block protection.\n");
                    return -1;
                }
                else
                {
                    // Any other process value, such as an ignore choice, goes ahead with the
                    // protect bits still set, so the erase or write may not take effect on
                    // protected blocks.
                    Download_UpdateLog("WARNING: Trying to operate with block protection!\n");
                }
            }

            return 1;
        }

        private int XModem_UnlockFlash()
        {
            return XModem_LockFlash(0);
        }

        /// <summary>
        /// Writes one byte to NOR status register 1 through XModem and maps the driver result to 1
        /// on success or -1 on failure. The unlock path passes 0; the restore paths pass the byte
        /// read before unlocking.
        /// </summary>
        private int XModem_LockFlash(byte protection)
        {
            int rc = -1;
            byte[] data = new byte[1] { protection };

            if (mXModem.WriteStatusRegister(FlashUtils.NOR_CMD_WRITE_STATUS_REGISTER1, 1, data) > 0)
            {
                rc = 1;
            }

            return rc;
        }

        /// <summary>
        /// Runs a full UART download on the worker thread. It enters download mode, sends the flash
        /// loader, waits for the loader's 0x15 byte, handles flash protection, erases and sends
        /// every enabled image, and restores protection. It then compares checksums and can send
        /// ESC to reset the device. e.Result is 0 on success, -100 on cancellation, and a negative
        /// code otherwise. Cancellation is checked between steps, not during them.
        /// </summary>
        private void XModem_worker_DoWork(object sender, DoWorkEventArgs e)
        {
            int rc = 0;
            int x = 0;

            try
            {
                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    return;
                }

                // Switch to Burn mode
                rc = EnterUartDownloadMode();
                if (rc < 0)
                {
                    e.Result = rc;
                    return;
                }

                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    return;
                }

                // wait for handshake C
                UpdateProgress(0);
                Download_UpdateLog("Uart download server has started...\n");
                switch_baudrate_to(mDeviceProfile.FloaderBaudrate);

                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    return;
                }

                // Download Floader
                rc = download_images(XModem_worker, true);
                if (rc < 0)
                {
                    e.Result = rc;
                    return;
                }

                // check for XMODEM Handshake state "URC"
                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    return;
                }
                // After the loader transfer, waits 500 ms, drops whatever was received and reopens
                // at the loader baud rate before looking for the loader's 0x15 byte.
                Thread.Sleep(500);
                serialPort1.DiscardInBuffer();
                switch_baudrate_to(mDeviceProfile.FloaderBaudrate);
                try
                {
                    // Reads and discards bytes until a 0x15 byte arrives. ReadByte blocks, so the
                    // loop ends only on that byte or when ReadByte throws, for example on a read
                    // timeout, which is reported as no response.
                    while (((byte)serialPort1.ReadByte()) != 0x15)
                    {
                        ;
                    }
                }
                catch (Exception)
                {
                    e.Result = -1;
                    Download_UpdateLog("ERROR: Device no response, download fail!\n");
                    return;
                }

                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    return;
                }

                // Check & unlock the flash block protection if locked.
                byte protection;
                bool needUnlock;
                // false selects the download protection setting rather than the erase setting.
                rc = XModem_CheckAndProcessFlashLock(false, out needUnlock, out protection);
                if (rc < 0)
                {
                    e.Result = rc;
                    return;
                }

                // A cancel request here still restores the original protection before returning
                // -100, since the flash may already have been unlocked.
                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    if (needUnlock)
                    {
                        Download_UpdateLog("Restore the flash block protection...\n");
                        x = XModem_LockFlash(protection);
                        if (x < 0)
                        {
                            Download_UpdateLog(String.Format("ERROR: Fail to restore the flash block protection ({0})!\n", x));
                        }
                    }
                    return;
                }

                // The stopwatch starts only now, so the time before the image transfer is not
                // counted.
                mStopwatch.Start();

                // Download & flash all images
                rc = download_images(XModem_worker, false);
                // rc is kept as it is, so protection is still restored below even when the
                // download failed.
                if (rc >= 0)
                {
                    Download_UpdateLog("All images download done.\n");
                }

                switch_baudrate_to(mDeviceProfile.FloaderBaudrate);

                // Restore the flash block protection if locked before.
                if (needUnlock)
                {
                    // Protection is written back whether the image download succeeded or not; x
                    // stays 0 when no restore was needed.
                    Download_UpdateLog("Restore the flash block protection...\n");
                    x = XModem_LockFlash(protection);
                    if (x < 0)
                    {
                        Download_UpdateLog(String.Format("ERROR: Fail to restore the flash block protection ({0})!\n", x));
                    }
                }

                // A download failure takes priority over a restore failure when choosing the
                // result code.
                if (rc < 0)
                {
                    e.Result = rc;
                    return;
                }

                if (x < 0)
                {
                    e.Result = x;
                    return;
                }

                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    return;
                }

                // check for checksum
                if (GetChecksumFromXmodem() != cal_sum)
                {
                    // The device's sum over each enabled image's flash range must equal the sum
                    // computed from the local files in download_images. A mismatch fails the whole
                    // download even though every transfer reported success.
                    e.Result = -1;
                    Download_UpdateLog("ERROR: Checksum error!\n");
                    return;
                }


                if (XModem_worker.CancellationPending)
                {
                    e.Result = -100;
                    return;
                }

                // WDG Restart
                if (toolStripMenuItem_ResetAfterDownload.Checked)
                {
                    // Sends a bare ESC with no line ending; this happens only when reset after
                    // download is checked.
                    string esc = String.Format("{0}", (char)(0x1b));
                    serialPort1.Write(esc);
                    Download_UpdateLog("Reset device...\n");
                }
                e.Result = 0;
            }
            catch (Exception ex)
            {
                e.Result = -1;
                HandleAlarm(AlarmLevel.Error, "UART download error:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Sends either the flash loader (is_flashloader true) or every enabled grid image over
        /// XModem, then ends the transfer. For images it first erases their flash ranges and resets
        /// cal_sum, then adds each sent file's local checksum to it. It returns -100 on
        /// cancellation, a negative code on failure, and 0 or the last transfer result otherwise.
        /// </summary>
        private int download_images(BackgroundWorker worker, bool is_flashloader)
        {
            int rc = 0;

            if (worker.CancellationPending)
            {
                return -100;
            }

            // Erasing runs only for the image pass, never for the loader, and all enabled ranges
            // are erased before any image is sent.
            if (!is_flashloader)
            {
                // erase flash
                if (!EraseFlashFromXmodem())
                {
                    Download_UpdateLog("ERROR: Erase flash fail!\n");
                    return -1;
                }
                if (worker.CancellationPending)
                {
                    return -100;
                }
            }

            // Reset XModem
            mXModem.XModemReset();
            // Consume the remaining C (because of erase_flash)
            serialPort1.DiscardInBuffer();
            // The XModem state is reset and the input buffer cleared before the handshake, then
            // both buffers are cleared again so that no handshake bytes are mistaken for replies
            // to the first chunk.
            if (!mXModem.Handshake())
            {
                Console.WriteLine("handshake fail!!!");
                return -1;
            }
            serialPort1.DiscardInBuffer();
            serialPort1.DiscardOutBuffer();

            if (worker.CancellationPending)
            {
                return -100;
            }

            if (is_flashloader)
            {
                Console.WriteLine("Download flashloader");
                // The loader address is formatted as hex text without a prefix, for example
                // 0x20000 becomes "20000", and Tx_Data parses it back with base 16.
                rc = Tx_Data(mDeviceProfile.Floader, mDeviceProfile.FloaderAddress.ToString("X"), "Floader", 0, 0);
                if (rc < 0)
                {
                    Download_UpdateLog("ERROR: Flashloader download fail!\n");
                }
            }
            else
            {
                // cal_sum is reset on each image pass, so only files sent in this run are counted.
                cal_sum = 0;
                foreach (DataGridViewRow dataGridViewRow in dataGridView1.Rows)
                {
                    if (worker.CancellationPending)
                    {
                        return -100;
                    }
                    // Rows are read through FormattedValue and cast to bool and string, so every
                    // grid row must have a bool-formatted Enabled cell.
                    if ((bool)dataGridViewRow.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                    {
                        rc = Tx_Data(
                            (string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue,
                            (string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue,
                            (string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexImageName].FormattedValue,
                            0,
                            0);
                        if (rc < 0)
                        {
                            // The first failed image stops the loop; later rows are not sent, and
                            // rc keeps the negative code.
                            break;
                        }
                        if (worker.CancellationPending)
                        {
                            return -100;
                        }

                        // The local checksum is added only after an image was sent, so cal_sum
                        // covers the same images GetChecksumFromXmodem sums when every transfer
                        // succeeds.
                        cal_sum += CalculateChecksum((string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue);
                    }
                }
            }
            if (worker.CancellationPending)
            {
                return -100;
            }
            if (rc >= 0)
            {
                // The transfer is ended only when no image failed; a failed endTrans is tolerated
                // only for the loader pass on the first chip family, where rc becomes 0.
                if (mXModem.endTrans() < 0)
                {
                    // AmbeaZ CROM will send back "C" after ymodem endtrans, so we should return 0 to let downloadServer return 1;
                    bool is_chip_ameba_z = IsChipAmebaZ();
                    // Flashloader has no ACK when send endtrans then we return 0
                    if (is_flashloader & is_chip_ameba_z)
                    {
                        rc = 0;
                    }
                    else
                    {
                        rc = -1;
                    }
                }
            }
            else
            {
                Console.WriteLine("Error code:{0}", rc);
            }
            return rc;
        }

        /// <summary>
        /// Sums the file as 32-bit little-endian words plus a final partial word, wrapping on
        /// overflow. Example: a 10-byte file gives remainder 2 and count 2, so two words are read
        /// and then bytes b8 and b9 are added as b8 + (b9 &lt;&lt; 8). Trailing bytes count as a
        /// little-endian partial word, so the sum equals summing the file padded with zeros to a
        /// 4-byte boundary.
        /// </summary>
        private uint CalculateChecksum(string filepath)
        {
            UInt32 sum = 0;
            UInt32 result = 0;
            byte endbyte = 0x00;
            FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            UInt32 tmp = (UInt32)fs.Length;
            // Masking with 0x3 takes the length modulo 4: the number of bytes left after the last
            // full word.
            UInt32 remainder = tmp & 0x3;// 4 byte align
            UInt32 count = (tmp - remainder) / 4;
            int i = 0;
            BinaryReader br = new BinaryReader(fs);
            while (count-- != 0)
            {
                result = br.ReadUInt32();
                sum += result;
            }
            for (; i < remainder; i++)
            {
                endbyte = br.ReadByte();
                sum += (UInt32)endbyte << (i * 8);
            }
            br.Close();
            fs.Close();
            return sum;
        }

        /// <summary>
        /// Asks the device for a checksum over each enabled row, starting at the row's start
        /// address and using the local file's length, and adds the results with 32-bit wrap.
        /// Addition does not depend on order, so the total matches cal_sum whenever the flash holds
        /// the same bytes as the files.
        /// </summary>
        private UInt32 GetChecksumFromXmodem()
        {
            uint sum = 0;
            foreach (DataGridViewRow dataGridViewRow in dataGridView1.Rows)
            {
                if ((bool)dataGridViewRow.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                {
                    sum += mXModem.Checksum(
                        Convert.ToUInt32((string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue, 16),
                        (uint)(new FileInfo((string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue).Length),
                        mDeviceProfile.LargeCapacityFlashSupport
                        );
                }
            }
            return sum;
        }

        /// <summary>
        /// True only for addresses from 0x8000000 to 0xFFFFFFF inclusive; rows outside this range
        /// are skipped when erasing.
        /// </summary>
        private bool IsFlashAddr(UInt32 addr)
        {
            return (addr >= 0x8000000 && addr <= 0xFFFFFFF);
        }

        /// <summary>
        /// Erases the flash range of every enabled row whose start address passes IsFlashAddr, in
        /// 4096-byte units. Each erase is tried up to three times. It returns false on the first
        /// range that still fails, leaving later rows unerased, and true otherwise, including when
        /// no row is enabled.
        /// </summary>
        private bool EraseFlashFromXmodem()
        {
            uint address = 0;
            uint end_address = 0;
            bool e_status = false;
            byte j = 0;

            foreach (DataGridViewRow dataGridViewRow in dataGridView1.Rows)
            {
                if ((bool)dataGridViewRow.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                {
                    bool full_erase = (bool)dataGridViewRow.Cells[ImageDownloadTableColumnIndexFullErase].FormattedValue;
                    address = Convert.ToUInt32((string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue, 16);
                    // Full erase uses the row's end address as given; otherwise the end is the
                    // file's last byte rounded up to the next 4096-byte boundary.
                    if (full_erase)
                    {
                        end_address = Convert.ToUInt32((string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexEndAddress].FormattedValue, 16);
                    }
                    else
                    {
                        // Example: start 0x08000000 and a 5000-byte file give 0x08001387 >> 12 =
                        // 0x8001, plus 1 = 0x8002, << 12 = 0x08002000. That is 8 KB, or two
                        // 4096-byte units. The long cast keeps the sum from wrapping before the
                        // shift.
                        end_address = (uint)(((((long)address + new FileInfo((string)dataGridViewRow.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue).Length - 1) >> 12) + 1) << 12);
                    }
                    if (IsFlashAddr(address))
                    {
                        Download_UpdateLog(String.Format("NOR erase 0x{0:X8} - 0x{1:X8}, {2}KB.\n",
                            address, end_address, (end_address - address) / 1024));
                        j = 0;
                        e_status = false;
                        while (!e_status && j < 3)
                        {
                            // The unit count is (end - start) / 4096 with integer division, so a
                            // full-erase end that is not 4096-aligned drops the last partial unit.
                            e_status = mXModem.EraseFlash(
                                address,
                                (end_address - address) / 4096,
                                mDeviceProfile.LargeCapacityFlashSupport
                                );
                            j++;
                        }
                        if (!e_status)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reopens the serial port selected in the COM combo at the loader baud rate. It closes any
        /// open port first and records whether the port belongs to the USB device by checking its
        /// vendor and product IDs. On success it locks the port, baud and open controls and returns
        /// true; if the ID check or the open fails, it raises an error alarm and returns false.
        /// </summary>
        private bool open_Serial_Port()
        {
            try
            {
                // A failure to close is only written to the console; the method still goes on to
                // reopen.
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                    Thread.Sleep(20);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fail to close serial port {0}:\n{1}", serialPort1.PortName, ex.Message);
            }

            serialPort1.PortName = HwInfoUtils.GetSerialPortName(comboBox_COM.Text);
            serialPort1.BaudRate = mDeviceProfile.FloaderBaudrate;

            try
            {
                // mIsUsb decides which path the erase and read worker takes, so it is set before
                // the port is opened.
                mIsUsb = HwInfoUtils.CheckSerialPortID(serialPort1.PortName, PrivevioUsbVid, PrivevioUsbPid);
            }
            catch (Exception ex)
            {
                HandleAlarm(
                    AlarmLevel.Error, 
                    "Fail to get the device ID of serial port {0}:\n{1}",
                    serialPort1.PortName, ex.Message);
                return false;
            }

            try
            {
                serialPort1.Open();
                Download_UpdateLog(String.Format("{0} is opened.\n", serialPort1.PortName));
                comboBox_COM.Enabled = false;
                comboBox_Baudrate.Enabled = false;
                toolStripMenuItem_Open.Enabled = false;
            }
            catch (Exception ex)
            {
                HandleAlarm(
                    AlarmLevel.Error,
                    "Fail to open serial port {0}: \n{1}",
                    serialPort1.PortName, ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the port if it is open, unlocks the port, baud and open controls, and clears
        /// mIsUsb. Controls are unlocked even when closing throws. If a COM list refresh was
        /// deferred, it runs now that the port is closed.
        /// </summary>
        private void close_Serial_Port()
        {
            try
            {
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                    Download_UpdateLog(String.Format("{0} is closed.\n", serialPort1.PortName));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fail to close serial port {0}: {1}", serialPort1.PortName, ex.Message);
            }
            comboBox_COM.Enabled = true;
            comboBox_Baudrate.Enabled = true;
            toolStripMenuItem_Open.Enabled = true;
            mIsUsb = false;

            if (updateComListLater)
            {
                HandleUpdateSerialPortComboBox();
            }
        }

        /// <summary>
        /// Changes the baud rate by closing and reopening the port; the port is reopened even if it
        /// was closed on entry.
        /// </summary>
        private void switch_baudrate_to(int baud)
        {
            if (serialPort1.IsOpen) 
                serialPort1.Close();
            // Spins until IsOpen reports false before setting the new rate and reopening.
            while (serialPort1.IsOpen == true)
            { }
            serialPort1.BaudRate = baud;
            serialPort1.Open();
        }

        /// <summary>
        /// Runs an erase (argument true) or read (argument false) on the worker thread. It parses
        /// the address and size text, disables the command buttons, and then takes the USB path
        /// through mUBurn or the UART path through the loader and XModem. Results and errors are
        /// only logged; e.Result is not set. The completion handler re-enables buttons and closes
        /// the port after every return.
        /// </summary>
        private void backgroundWorker_Erase_Read_DoWork(object sender, DoWorkEventArgs e)
        {
            int rc = 0;
            bool erase = (bool)e.Argument;

            // Check & unlock the flash block protection if locked.
            byte protection;
            bool needUnlock = false;

            // Base-16 conversion accepts the "0x" prefix that PostUpdate writes; a bad value
            // throws here, before the try, and ends the worker at once.
            uint addr = Convert.ToUInt32(textBox_EraseAddr.Text, 16);
            uint sizeKB = Convert.ToUInt32(textBox_EraseSize.Text);
            // Example: a size of 64 KB gives 65536 bytes, which the NAND calls turn into a page
            // count.
            uint sizeByte = sizeKB * 1024;

            buttons_cmd(false, false);

            try
            {
                if (serialPort1.IsOpen)
                {
                    if (mIsUsb)
                    {
                        // Any non-zero result from preparing the USB link ends the worker; USB
                        // results use 0 for success, unlike the UART helpers.
                        rc = Download_UsbPrepare(backgroundWorker_Erase_Read);
                        if (rc != 0)
                            return;

                        if (erase)
                        {
                            rc = UBurn_CheckAndProcessFlashLock(true, out needUnlock, out protection);
                            if (rc != 0)
                            {
                                return;
                            }

                            if (UBurn_IsNand())
                            {
                                uint pnum = mUBurn.NAND_GetSizeInPage(sizeByte);
                                rc = mUBurn.NAND_EraseFlash(addr, pnum, false);
                                if (rc == 0)
                                {
                                    Download_UpdateLog("NAND flash erase done.\n");
                                }
                                else
                                {
                                    Download_UpdateLog(String.Format("ERROR: NAND flash erase fail, {0}!\n", UErrno.GetErrorText(rc)));
                                }

                            }
                            else
                            {
                                // The NOR erase count is the KB size divided by 4, rounded up.
                                // Example: 10 KB gives 2 plus 1 for the remainder, which is 3.
                                ulong size_word = sizeKB / 4;
                                int rem_word;
                                if ((sizeKB % 4) == 0)
                                {
                                    rem_word = 0;
                                }
                                else
                                {
                                    rem_word = 1;
                                }
                                uint size_word_total = (uint)((long)size_word + rem_word);
                                rc = mUBurn.NOR_EraseFlash(addr, size_word_total);
                                if (rc == 0)
                                {
                                    Download_UpdateLog("NOR flash erase done.\n");
                                }
                                else
                                {
                                    Download_UpdateLog(String.Format("ERROR: NOR flash erase fail, {0}!\n", UErrno.GetErrorText(rc)));
                                }
                            }

                            // Protection is restored after the erase even if the erase itself
                            // failed.
                            if (needUnlock)
                            {
                                Download_UpdateLog("Restore the flash block protection...\n");
                                rc = UBurn_LockFlash(protection);
                                if (rc != 0)
                                {
                                    Download_UpdateLog(String.Format("ERROR: Fail to restore the flash block protection ({0})!\n", rc));
                                }
                            }
                        }
                        else
                        {
                            if (UBurn_IsNand())
                            {
                                uint pnum = mUBurn.NAND_GetSizeInPage(sizeByte);
                                // Read data is saved under a name made from the address in
                                // lowercase hex without padding; address 0x8000000 becomes
                                // "0x8000000.bin".
                                rc = mUBurn.NAND_ReadFlash(
                                    addr,
                                    pnum,
                                    (String.Format("0x{0:x}", addr) + ".bin")
                                    );
                                if (rc == 0)
                                {
                                    Download_UpdateLog("NAND flash read done.\n");
                                }
                                else
                                {
                                    Download_UpdateLog(String.Format("ERROR: NAND flash read fail, {0}!\n", UErrno.GetErrorText(rc)));
                                }
                            }
                            else
                            {
                                rc = mUBurn.NOR_ReadFlash(
                                    addr,
                                    sizeKB,
                                    (String.Format("0x{0:x}", addr) + ".bin")
                                    );
                                if (rc == 0)
                                {
                                    Download_UpdateLog("NOR flash read done.\n");
                                }
                                else
                                {
                                    Download_UpdateLog("ERROR: NOR flash read fail!\n");
                                }
                            }
                        }
                    }
                    else
                    {
                        // 1<ESC> entry download server
                        if (EnterUartDownloadMode() == -1)
                            return;
                        serialPort1.DiscardInBuffer();
                        serialPort1.DiscardOutBuffer();

                        // wait for handshake C
                        switch_baudrate_to(mDeviceProfile.FloaderBaudrate);
                        // Sets the event mask on the native handle of the port's base stream,
                        // taken by reflection from its private "_handle" field. This must follow
                        // the reopen just above, since each reopen creates a new handle.
                        SetCommMask((SafeFileHandle)serialPort1.BaseStream.GetType().GetField("_handle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(serialPort1.BaseStream), 0x1f9);

                        // Download Floader
                        rc = download_images(backgroundWorker_Erase_Read, true);
                        // A failed loader transfer returns silently here; only the messages that
                        // download_images itself wrote reach the log.
                        if (rc < 0)
                        {
                            return;
                        }
                        Console.WriteLine("download flashloader done!");

                        // check for XMODEM Handshake state "URC"
                        Thread.Sleep(20);
                        // Waits 20 ms, clears input and reopens at the loader baud rate. Unlike
                        // the download worker, this path does not wait for a 0x15 byte before
                        // sending commands.
                        serialPort1.DiscardInBuffer();
                        switch_baudrate_to(mDeviceProfile.FloaderBaudrate);

                        if (erase)
                        {
                            // Same rounding as the USB NOR path: 10 KB gives 3.
                            ulong size_word = sizeKB / 4;
                            int rem_word;
                            if ((sizeKB % 4) == 0)
                            {
                                rem_word = 0;
                            }
                            else
                            {
                                rem_word = 1;
                            }
                            uint size_word_total = (uint)((long)size_word + rem_word);
                            // true selects the erase protection setting; a negative result returns
                            // before any erase.
                            rc = XModem_CheckAndProcessFlashLock(true, out needUnlock, out protection);
                            if (rc < 0)
                            {
                                return;
                            }
                            // The erase result is only logged; protection is restored below
                            // whether it succeeded or not.
                            if (mXModem.EraseFlash(addr, size_word_total, mDeviceProfile.LargeCapacityFlashSupport))
                            {
                                Download_UpdateLog("Falsh erase done.\n");
                            }
                            else
                            {
                                Download_UpdateLog("ERROR: Flash erase fail!\n");
                            }

                            if (needUnlock)
                            {
                                Download_UpdateLog("Restore the flash block protection...\n");
                                rc = XModem_LockFlash(protection);
                                if (rc < 0)
                                {
                                    Download_UpdateLog(String.Format("ERROR: Fail to restore the flash block protection ({0})!\n", rc));
                                }
                            }
                        }
                        else
                        {
                            // XModem read takes the size in KB and saves to the same address-based
                            // file name as the USB read.
                            if (mXModem.ReadFlash(addr, sizeKB, (String.Format("0x{0:x}", addr) + ".bin"), mDeviceProfile.LargeCapacityFlashSupport))
                            {
                                Download_UpdateLog("Flash read done.\n");
                            }
                            else
                            {
                                Download_UpdateLog("ERROR: Flash read fail!\n");
                            }
                        }
                    }
                }
                else
                {
                    // The port was open when the button handler started the worker, so reaching
                    // here means it was closed in between.
                    HandleAlarm(AlarmLevel.Warning, "Serial port {0} unexpectedly closed!", serialPort1.PortName);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including protocol or file errors, are logged rather than rethrown,
                // and the completion handler still runs.
                Download_UpdateLog(String.Format("ERROR: Flash {0} fail, {1}!\n", erase ? "erase" : "read", ex.Message));
            }
        }

        /// <summary>
        /// Runs on the UI thread after every erase or read, including early returns and caught
        /// exceptions. It re-enables all command buttons, Download included, and closes the port.
        /// </summary>
        private void backgroundWorker_Erase_Read_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            buttons_cmd(true, false);
            close_Serial_Port();
        }

        /// <summary>
        /// Starts a flash erase: it checks the device profile, opens the port, and turns down NAND
        /// over UART before starting the worker with true. The port stays open for the worker and
        /// is closed by the completion handler.
        /// </summary>
        private void button_Erase_Click(object sender, EventArgs e)
        {
            if (!CheckDeviceProfile())
            {
                return;
            }

            if (!open_Serial_Port())
            {
                return;
            }

            // The port is closed again here because the worker, whose completion handler normally
            // closes it, is never started.
            if (!mIsUsb && mDeviceProfile.Flash == PrivevioFlashType.NAND)
            {
                close_Serial_Port();
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND operations via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                return;
            }

            Download_UpdateLog("Flash erase...\n");

            if (!mIsUsb)
            {
                // The XModem erase flag is set only on the UART path; USB erases go through mUBurn
                // and do not use it.
                mXModem.eraseflash = true;
            }
            backgroundWorker_Erase_Read.RunWorkerAsync(true);
        }

        /// <summary>
        /// Same sequence as the Erase button, with the XModem erase flag cleared and false passed
        /// to the worker so that it reads flash into a file.
        /// </summary>
        private void button_Read_Click(object sender, EventArgs e)
        {
            if (!CheckDeviceProfile())
            {
                return;
            }

            if (!open_Serial_Port())
            {
                return;
            }

            if (!mIsUsb && mDeviceProfile.Flash == PrivevioFlashType.NAND)
            {
                close_Serial_Port();
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND operations via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                return;
            }

            Download_UpdateLog("Flash read...\n");

            if (!mIsUsb)
            {
                mXModem.eraseflash = false;
            }
            backgroundWorker_Erase_Read.RunWorkerAsync(false);

        }

        /// <summary>
        /// Enables or disables the Erase and Read buttons and the flash menus that fit the
        /// profile's flash type. Menus for the other flash type are always disabled. status false
        /// locks them while a command runs.
        /// </summary>
        private void buttons_cmd(bool status, bool is_download)
        {
            button_Erase.Enabled = status;
            button_Read.Enabled = status;

            if (mDeviceProfile.Flash == PrivevioFlashType.NAND)
            {
                nandFlashBadBlockManagementToolStripMenuItem.Enabled = status;
                nandFlashStatusRegisterAccessToolStripMenuItem.Enabled = status;
                norFlashStatusRegisterAccessToolStripMenuItem.Enabled = false;
            }
            else
            {
                nandFlashBadBlockManagementToolStripMenuItem.Enabled = false;
                nandFlashStatusRegisterAccessToolStripMenuItem.Enabled = false;
                norFlashStatusRegisterAccessToolStripMenuItem.Enabled = status;
            }

            // With is_download true the Download button keeps its current state.
            if (!is_download)
            {
                button_Download.Enabled = status;
            }
        }
    }
}
