/*
 * The window's USB download mode through UBurn, beside the Download button, the DownloadInterface and
 * AlarmInterface members that the Advanced forms call, and the small control handlers.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Resources;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
 
namespace ImageTool
{
    public partial class ImageTool : Form, DownloadInterface, AlarmInterface
    {
        /// <summary>
        /// Checks every enabled row of dataGridView1 before a download and stops at the first
        /// problem, so at most one alarm is raised and false is returned. A row must name an
        /// existing file and have both addresses as hexadecimal text, the start must be below the
        /// end, and the file must fit in end minus start bytes. Example: start 1000 and end 3000
        /// allow 0x2000 bytes, so an 0x2001-byte file fails. Rows whose Enabled cell is unchecked
        /// are skipped, so an empty table passes.
        /// </summary>
        private bool VerifyImages()
        {
            bool verified = true;
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if ((bool)row.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                {
                    string path = (string)row.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue;
                    string saddr = (string)row.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue;
                    string eaddr = (string)row.Cells[ImageDownloadTableColumnIndexEndAddress].FormattedValue;

                    if (!System.IO.File.Exists(path))
                    {
                        HandleAlarm(AlarmLevel.Error, "No such file {0} for image {1}!", path, (row.Index + 1));
                        verified = false;
                        break;
                    }

                    if (string.IsNullOrEmpty(saddr))
                    {
                        HandleAlarm(AlarmLevel.Error, "No start address specified for image {0}!", (row.Index + 1));
                        verified = false;
                        break;
                    }

                    if (string.IsNullOrEmpty(eaddr))
                    {
                        HandleAlarm(AlarmLevel.Error, "No end address specified for image {0}!", (row.Index + 1));
                        verified = false;
                        break;
                    }
                    
                    uint start;
                    try
                    {
                        // Any exception from the base-16 parse, such as non-hex text or a value
                        // above 0xFFFFFFFF, is reported as an invalid address and ends the check.
                        start = Convert.ToUInt32(saddr, 16);
                    }
                    catch
                    {
                        HandleAlarm(AlarmLevel.Error, "Invalid start address {0} for image {1}!", saddr, (row.Index + 1));
                        verified = false;
                        break;
                    }

                    uint end;
                    try
                    {
                        end = Convert.ToUInt32(eaddr, 16);
                    }
                    catch
                    {
                        HandleAlarm(AlarmLevel.Error, "Invalid end address {0} for image {1}!", eaddr, (row.Index + 1));
                        verified = false;
                        break;
                    }

                    // Equal addresses are rejected as well, which also keeps the unsigned
                    // subtraction below from wrapping.
                    if (start >= end)
                    {
                        HandleAlarm(AlarmLevel.Error, "Invalid address range {0}-{1} for image {2}!", saddr, eaddr, (row.Index + 1));
                        verified = false;
                        break;
                    }

                    long asize = new FileInfo(path).Length;
                    uint msize = end - start;
                    // A file that exactly fills end minus start bytes is accepted; only a longer
                    // one fails.
                    if (asize > msize)
                    {
                        HandleAlarm(AlarmLevel.Error, "Image file {0} is too large for image {1}, please adjust the memory layout!", path, (row.Index + 1));
                        verified = false;
                        break;
                    }

                }
            }

            return verified;
        }

        /// <summary>
        /// The button's label doubles as the state. "Download" starts a transfer and "Stop" asks
        /// the running worker to cancel. The device profile is checked first in both cases.
        /// </summary>
        private void button_Start_Click(object sender, EventArgs e)
        {
            if (!CheckDeviceProfile())
                return;

            if (button_Download.Text == "Download")
            {
                if (!VerifyImages())
                    return;

                // The port is opened for USB and UART alike. The NAND-over-UART refusal below
                // closes it again, and once a worker has run, its RunWorkerCompleted handler
                // closes it.
                if (!open_Serial_Port())
                    return;

                if (!mIsUsb && (mDeviceProfile.Flash == PrivevioFlashType.NAND))
                {
                    close_Serial_Port();
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND download via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                    return;
                }

                //clear the system message to "Progress"
                label4.Text = "Progress:";
                if (mIsUsb)
                {
                    // The worker is built once and kept in mUBurnWorker, so its handlers are
                    // attached only on the first click and later clicks reuse it.
                    if (mUBurnWorker == null)
                    {
                        mUBurnWorker = new BackgroundWorker();
                        mUBurnWorker.WorkerSupportsCancellation = true;
                        mUBurnWorker.DoWork += new DoWorkEventHandler(UBurnWorker_DoWork);
                        mUBurnWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UBurnWorker_RunWorkerCompleted);
                    }

                    // RunWorkerAsync throws on a busy worker, so a second start while one runs
                    // only logs a note. The label is switched to "Stop" before the worker starts.
                    if (!mUBurnWorker.IsBusy)
                    {
                        button_Download.Text = "Stop";
                        mUBurnWorker.RunWorkerAsync();
                        timer_UpdateTime.Start();
                        buttons_cmd(false, true);

                    }
                    else
                    {
                        Download_UpdateLog("USB download is ongoing, please wait until it is finished.\n");
                    }
                    
                    // The USB branch ends here, and everything below runs only for UART downloads.
                    return;
                }

                if (XModem_worker == null)
                {
                    XModem_worker = new BackgroundWorker();
                    XModem_worker.WorkerSupportsCancellation = true;
                    XModem_worker.DoWork += new DoWorkEventHandler(XModem_worker_DoWork);
                    XModem_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(XModem_worker_RunWorkerCompleted);
                }
                // The UART path repeats a per-row check. A missing file or an empty start address
                // aborts the click with an alarm before the worker is started.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if ((bool)row.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                    {
                        if (!System.IO.File.Exists((string)row.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue) || (string)row.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue == "")
                        {
                            HandleAlarm(AlarmLevel.Error, "Image{0} file doesn't exist or you have not input the address!", (row.Index + 1));
                            return;
                        }
                    }
                    
                }

                if (!XModem_worker.IsBusy)
                {
                    button_Download.Text = "Stop";
                    XModem_worker.RunWorkerAsync();
                    timer_UpdateTime.Start();
                    buttons_cmd(false, true);
                }
                else
                {
                    Download_UpdateLog("UART download is ongoing, please wait until it is finished.\n");
                }
            }
            else if (button_Download.Text == "Stop")
            {
                // CancelAsync only sets CancellationPending. Each worker stops at its next check
                // of that flag, and its RunWorkerCompleted handler then does the cleanup. The
                // label is reset at once here and again in that handler.
                if (mIsUsb)
                {
                    if (mUBurnWorker.IsBusy)
                    {
                        mUBurnWorker.CancelAsync();
                    }
                }
                else
                {
                    if (XModem_worker.IsBusy)
                    {
                        XModem_worker.CancelAsync();
                    }
                }

                button_Download.Text = "Download";
            }

        }

        /// <summary>
        /// Runs on the UI thread when the UART worker ends, so controls are written directly. A
        /// result of -100 is logged as an abort, any other negative value as a failure with an
        /// alarm, and zero or above gives no message. The elapsed time is shown before the
        /// stopwatch is reset, then the port is closed.
        /// </summary>
        private void XModem_worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is cast straight to int, so the worker has to set an int result on every
            // exit path.
            int rval = (int)e.Result;
            mStopwatch.Stop();
            timer_UpdateTime.Stop();
            UpdatePassTime();
            mStopwatch.Reset();
            if (rval < 0)
            {
                if (rval == -100)
                {
                    Download_UpdateLog("WARN: Images download aborted!\n");
                }
                else
                {
                    Download_UpdateLog("ERROR: Images download fail!\n");
                    HandleAlarm(AlarmLevel.Warning, "Images download fail");
                }
            }

            close_Serial_Port();
            buttons_cmd(true, true);
            button_Download.Text = "Download";
        }

        /// <summary>
        /// The same cleanup as the UART handler, driven by UErrno codes. SYS_CANCEL is logged as an
        /// abort, and any other code but OK is logged with its error text; no alarm is raised here.
        /// </summary>
        private void UBurnWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // UBurnWorker_DoWork sets e.Result on each return path and in its catch, so this cast
            // gets a value.
            int ret = (int)e.Result;
            mStopwatch.Stop();
            timer_UpdateTime.Stop();
            UpdatePassTime();
            mStopwatch.Reset();
            if (ret == UErrno.SYS_CANCEL)
            {
                Download_UpdateLog("WARN: Images download aborted!\n");
            }
            else if (ret != UErrno.OK)
            {
                Download_UpdateLog(String.Format("ERROR: Images download fail, {0}!\n", UErrno.GetErrorText(ret)));
            }

            close_Serial_Port();
            buttons_cmd(true, true);
            button_Download.Text = "Download";
        }

        /// <summary>
        /// Shows mStopwatch as minutes:seconds.milliseconds in label42. Example: 125432 ms gives 2
        /// minutes, 5 seconds and 432 ms, shown as 02:05.432. Minutes are not capped at 59.
        /// </summary>
        private void UpdatePassTime()
        {
            long time = mStopwatch.ElapsedMilliseconds;
            UInt32 min = (UInt32)(time/(1000 * 60));
            UInt32 sec = (UInt32)(time/1000 % 60);
            UInt32 ms = (UInt32)(time % 1000);
            label42.Text = String.Format("{0:D2}:{1:D2}.{2:D3}", min, sec, ms);
        }

        /// <summary>
        /// Refreshes the elapsed time while a download runs. button_Start_Click starts this timer
        /// and both RunWorkerCompleted handlers stop it.
        /// </summary>
        private void timer_UpdateTime_Tick(object sender, EventArgs e)
        {
            UpdatePassTime();
        }

        /// <summary>
        /// The port name is applied to serialPort1 only while the port is closed. A selection made
        /// while it is open is not applied to the port.
        /// </summary>
        private void comboBox_COM_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!serialPort1.IsOpen)
            {
                serialPort1.PortName = HwInfoUtils.GetSerialPortName((string)comboBox_COM.SelectedItem);
            }
        }

        private void comboBox_Baudrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!serialPort1.IsOpen)
            {
                serialPort1.BaudRate = Convert.ToInt32(comboBox_Baudrate.SelectedItem);
            }
            // mXModem's baud rate is updated whether or not the port is open, unlike serialPort1
            // above.
            mXModem.baudrate = Convert.ToInt32(comboBox_Baudrate.SelectedItem);
        }

        /// <summary>
        /// Each log append moves the caret to the end and scrolls to it, so the latest line stays
        /// in view.
        /// </summary>
        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {
            richTextBox1.Select();
            richTextBox1.Select(richTextBox1.TextLength, 0);
            richTextBox1.ScrollToCaret();  
        }

        /// <summary>
        /// Warns when the erase address is not a multiple of 0x1000 (4 KiB), without changing the
        /// text. For example, 0x10000 passes and 0x10800 warns. Text that fails the base-16 parse
        /// is reported as invalid instead.
        /// </summary>
        private void textBox_EraseAddr_LostFocus(object sender, EventArgs e)
        {
            try
            {
                if ((Convert.ToUInt32(textBox_EraseAddr.Text, 16)& 0xfff) != 0)
                {
                    HandleAlarm(AlarmLevel.Warning, "Flash start address need to be 4kb aligned!");
                }
            }
            catch
            {
                HandleAlarm(AlarmLevel.Warning, "Invalid erase address: " + textBox_EraseAddr.Text);
            }
        }

        /// <summary>
        /// These wrappers give the forms that hold a DownloadInterface access to the window's
        /// serial port and its USB or UART mode.
        /// </summary>
        public bool Download_OpenSerialPort()
        {
            return open_Serial_Port();
        }

        public void Download_CloseSerialPort()
        {
            close_Serial_Port();
        }

        public bool Download_IsSerialPortOpen()
        {
            return serialPort1.IsOpen;
        }

        public bool Download_IsUsb()
        {
            return mIsUsb;

        }

        // Workers show their progress too: the controls are written on their own thread, which Mono's X11 driver needs.
        private void UpdateProgress(int value)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so the worker
                // does not wait. The method then runs again on the UI thread and writes the
                // control.
                BeginInvoke(new Action<int>(UpdateProgress), value);
                return;
            }
            progressBar1.Value = value;
        }

        private void UpdateProgressLabel(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(UpdateProgressLabel), text);
                return;
            }
            label4.Text = text;
        }

        /// <summary>
        /// Callable from the UI thread or a worker. When called from a worker it returns before the
        /// text is appended.
        /// </summary>
        public void Download_UpdateLog(string log)
        {
            if (richTextBox1.InvokeRequired)
            {
                richTextBox1.BeginInvoke(new Action<string>(Download_UpdateLog), log);
                return;
            }
            richTextBox1.AppendText(log);
        }

        /* Load Flashloader binary into IMEM via USB */
        public int Download_UsbPrepare(BackgroundWorker worker)
        {
            // Runs the same start-up steps as UBurnWorker_DoWork, without its log messages:
            // activate, handshake, flashloader download, a second activate, then the device query
            // that fills mDeviceInfo. The worker's cancel flag is checked before each step, so a
            // cancel returns SYS_CANCEL between steps. The first failing code is returned
            // unchanged. It does not check flash protection or start the stopwatch.
            int ret = 0;

            if (worker.CancellationPending)
                return UErrno.SYS_CANCEL;

            /* Select USB interface */
            ret = UBurn_Activate();
            if (ret != UErrno.OK)
                return ret;

            if (worker.CancellationPending)
                return UErrno.SYS_CANCEL;

            /* Handshake */
            ret = UBurn_Handshake();
            if (ret != UErrno.OK)
                return ret;

            if (worker.CancellationPending)
                return UErrno.SYS_CANCEL;

            /* Download flashloader */
            ret = UBurn_DownloadFloader();
            if (ret != UErrno.OK)
                return ret;

            if (worker.CancellationPending)
                return UErrno.SYS_CANCEL;

            /* Select USB interface */
            ret = UBurn_Activate();
            if (ret != UErrno.OK)
                return ret;

            if (worker.CancellationPending)
                return UErrno.SYS_CANCEL;

            ret = UBurn_QueryDeviceInfo();
            
            return ret;

        }

        /* Load Flashloader binary into IMEM via UART */
        public int Download_XmPrepare(BackgroundWorker worker)
        {
            // A negative code from entering download mode or from download_images ends this early
            // with that code, and 0 means ready. The buffers are discarded before the baud rate is
            // switched, so bytes left from the old rate are not taken as replies.
            int ret = 0;

            ret = EnterUartDownloadMode();
            if (ret < 0)
                return ret;

            serialPort1.DiscardInBuffer();
            serialPort1.DiscardOutBuffer();
            switch_baudrate_to(mDeviceProfile.FloaderBaudrate);

            ret = download_images(worker, true);
            if (ret < 0)
                return ret;

            // After the loader transfer it waits 20 ms, drops any input received so far and sets
            // the flashloader baud rate once more before returning.
            Thread.Sleep(20);
            serialPort1.DiscardInBuffer();      
            switch_baudrate_to(mDeviceProfile.FloaderBaudrate);

            return 0;
        }

        /// <summary>
        /// Returns mDeviceInfo as last written by mUBurn.Query in UBurn_QueryDeviceInfo, so a
        /// device query has to have run first.
        /// </summary>
        public UDeviceInfo Download_UsbGetDeviceInfo()
        {
            return mDeviceInfo;
        }

        public int Download_UsbCheckNandBadBlock(UInt32 address, out byte status)
        {
            return mUBurn.NAND_CheckBadBlock(address, out status);
        }

        public int Download_UsbCheckNandPageStatus(UInt32 address, out byte status)
        {
            return mUBurn.NAND_CheckNandPageStatus(address, out status);
        }

        public int Download_UsbCheckNandBlockStatus(UInt32 address, out byte blockStatus, ref UInt64[] pageStatus)
        {
            return mUBurn.NAND_CheckNandBlockStatus(address, out blockStatus, ref pageStatus);
        }

        /// <summary>
        /// With bad set to true the block at address is marked bad. With false that block is erased
        /// through NAND_EraseFlashBlock with its flag set. Either way the UBurn code is returned.
        /// </summary>
        public int Download_UsbMarkBadBlock(UInt32 address, bool bad)
        {
            int ret;
            if (bad)
            {
                ret = mUBurn.NAND_MarkBadBlock(address);
            }
            else
            {
                ret = mUBurn.NAND_EraseFlashBlock(address, true);
            }
            return ret;
        }

        public int Download_XmReadNorStatusRegister(ref byte status, byte cmd, byte len)
        {
            // mXModem's result is mapped so that 0 becomes 1 and any other value becomes
            // UErrno.OK. The write method below maps it the same way.
            int ret = UErrno.OK;
            if (mXModem.ReadStatusRegister(ref status, cmd, len) == 0)
            {
                ret = 1;
            }
            return ret;
        }

        public int Download_XmWriteNorStatusRegister(byte cmd, byte len, byte[] status)
        {
            int ret = UErrno.OK;
            if (mXModem.WriteStatusRegister(cmd, len, status) == 0)
            {
                ret = 1;
            }
            return ret;
        }

        public int Download_UsbReadNorStatusRegister(ref byte[] status, byte cmd, byte len)
        {
            return mUBurn.NOR_ReadStatusRegister(ref status, cmd, len);
        }

        public int Download_UsbReadNandStatusRegister(byte cmd, byte address, out byte status)
        {
            return mUBurn.NAND_ReadStatusRegister(cmd, address, out status);
        }

        public int Download_UsbWriteNorStatusRegister(byte cmd, byte len, byte[] status)
        {
            return mUBurn.NOR_WriteStatusRegister(cmd, len, status);

        }

        public int Download_UsbWriteNandStatusRegister(byte cmd, byte address, byte status)
        {
            return mUBurn.NAND_WriteStatusRegister(cmd, address, status);
        }

        /// <summary>
        /// Both overloads go through AlarmUtils with this window as owner. The second takes a
        /// composite format string and its arguments, as the callers in this class pass them.
        /// </summary>
        public void HandleAlarm(AlarmLevel level, string text)
        {
            AlarmUtils.HandleAlarm(this, level, text);
        }

        public void HandleAlarm(AlarmLevel level, string format, params object[] objects)
        {
            AlarmUtils.HandleAlarm(this, level, format, objects);
        }

        private int UBurn_Activate()
        {
            return mUBurn.Activate();
        }

        private bool UBurn_IsNand()
        {
            return mUBurn.IsBootFromNAND();
        }

        /* Query the connected device */
        private int UBurn_QueryDeviceInfo()
        {
            // mUBurn.Query fills mDeviceInfo by reference, using the ProgramConfig bits from
            // mRtSettings. On failure an error alarm is raised and the code is returned before
            // anything is logged.
            int ret = mUBurn.Query(ref mDeviceInfo, mRtSettings.ProgramConfig);
            if (ret != UErrno.OK)
            {
                HandleAlarm(AlarmLevel.Error, "Fail to query device info: {0}.", UErrno.GetErrorText(ret));
                return ret;
            }

            /* Print the device info */
            Download_UpdateLog("Device info:\n");
            Download_UpdateLog(String.Format("* DID:0x{0:X4}\n", mDeviceInfo.DID));
            Download_UpdateLog(String.Format("* ImageType:0x{0:X4}\n", mDeviceInfo.ImageType));
            // The high byte is printed before the dot and the low byte after it, so 0x0102 prints
            // as 1.2.
            Download_UpdateLog(String.Format("* CmdSetVersion:{0}.{1}\n", (mDeviceInfo.CmdSetVersion >> 8) & 0xff, mDeviceInfo.CmdSetVersion & 0xff));
            if (mDeviceInfo.BootMediaType == PrivevioFlashType.NAND)
            {
                Download_UpdateLog("* BootMediaType:NAND\n");
                Download_UpdateLog(String.Format("* FlashMID:0x{0:X2}\n", mDeviceInfo.FlashMID));
                // Micron IDs are printed with four hex digits, while for other makers only the low
                // byte of FlashDID is shown.
                if (mDeviceInfo.FlashMID == FlashUtils.NAND_MFG_MICRON)
                {
                    Download_UpdateLog(String.Format("* FlashDID:0x{0:X4}\n", mDeviceInfo.FlashDID));
                }
                else
                {
                    Download_UpdateLog(String.Format("* FlashDID:0x{0:X2}\n", mDeviceInfo.FlashDID & 0xff));
                }
                Download_UpdateLog(String.Format("* FlashMFG:{0}\n", mDeviceInfo.FlashMFG));
                Download_UpdateLog(String.Format("* FlashModel:{0}\n", mDeviceInfo.FlashModel));
                // FlashCapacity is divided down to MB, and dividing by 128 more gives gigabits,
                // since 128 MB is 1 Gb. Example: 134217728 bytes prints 1Gb/128MB. Integer
                // division makes a 64 MB part print 0Gb.
                Download_UpdateLog(String.Format("* FlashCapacity:{0}Gb/{1}MB\n", mDeviceInfo.FlashCapacity / 1024 / 1024 / 128, (mDeviceInfo.FlashCapacity / 1024) / 1024));
                Download_UpdateLog(String.Format("* FlashBlockSize:{0}KB\n", mDeviceInfo.FlashBlockSize / 1024));
                Download_UpdateLog(String.Format("* FlashPageSize:{0}B\n", mDeviceInfo.FlashPageSize));
                Download_UpdateLog(String.Format("* FlashOobSize:{0}B\n", mDeviceInfo.FlashOobSize));
                Download_UpdateLog(String.Format("* FlashPagesPerBlock:{0}\n", mDeviceInfo.FlashPagesPerBlock));
                Download_UpdateLog(String.Format("* FlashBlocksPerLun:{0}\n", mDeviceInfo.FlashBlocksPerLun));
                Download_UpdateLog(String.Format("* FlashLunsPerTarget:{0}\n", mDeviceInfo.FlashLunsPerTarget));
                Download_UpdateLog(String.Format("* FlashTargets:{0}\n", mDeviceInfo.FlashTargets));
                Download_UpdateLog(String.Format("* FlashMaxBadBlocksPerLun:{0}\n", mDeviceInfo.FlashMaxBadBlocksPerLun));
                Download_UpdateLog(String.Format("* FlashReqHostEccLevel:{0}\n", mDeviceInfo.FlashReqHostEccLevel));
            }
            else
            {
                Download_UpdateLog("* BootMediaType:NOR\n");
                Download_UpdateLog(String.Format("* FlashMID:0x{0:X2}\n", mDeviceInfo.FlashMID));
                Download_UpdateLog(String.Format("* FlashDID:0x{0:X4}\n", mDeviceInfo.FlashDID));
            }

            /* Check boot media type */
            if (mDeviceInfo.BootMediaType != mDeviceProfile.Flash)
            {
                string format = String.Format("Flash type mis-match:\n* Device: {0}\n* Device Profile: {1}\n", mDeviceInfo.BootMediaType.ToString(), mDeviceProfile.Flash.ToString());
                HandleAlarm(AlarmLevel.Error, "{0}Please select a proper device profile for the attached device.", format);
                Download_UpdateLog("ERROR: " + format);
                return UErrno.SYS_PARAM;
            }
            
            /* Check NAND host ECC level */
            if (mDeviceInfo.BootMediaType == PrivevioFlashType.NAND)
            {
                // Any host ECC level above zero rejects the part with SYS_PARAM.
                if (mDeviceInfo.FlashReqHostEccLevel > 0)
                {
                    HandleAlarm(AlarmLevel.Error, "Unsupported NAND flash model, which has no internal ECC and requires {0} bit host ECC.", mDeviceInfo.FlashReqHostEccLevel);
                    Download_UpdateLog("ERROR: Unsupported NAND flash model!\n");
                    return UErrno.SYS_PARAM;
                }
                // The start and end of each enabled row must both be multiples of FlashBlockSize.
                // With 0x20000-byte blocks, 0x00040000-0x00080000 passes, but a start of
                // 0x00041000 fails. The hex parses here throw on bad text, and UBurnWorker_DoWork
                // turns that into SYS_UNKNOWN.
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if ((bool)row.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                    {
                        if (row.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue != null)
                        {
                            string name = Convert.ToString(row.Cells[ImageDownloadTableColumnIndexImageName].FormattedValue);
                            UInt32 saddr = Convert.ToUInt32((string)row.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue, 16);
                            UInt32 eaddr = Convert.ToUInt32((string)row.Cells[ImageDownloadTableColumnIndexEndAddress].FormattedValue, 16);
                            if (((saddr % mDeviceInfo.FlashBlockSize) != 0) || ((eaddr % mDeviceInfo.FlashBlockSize) != 0))
                            {
                                HandleAlarm(AlarmLevel.Error, "{0} address range 0x{1:X8}-0x{2:X8} not aligned to NAND block size 0x{3:X}.", name, saddr, eaddr, mDeviceInfo.FlashBlockSize);
                                Download_UpdateLog(String.Format("ERROR: {0} address range not aligned\n", name));
                                return UErrno.SYS_PARAM;
                            }
                        }
                    }
                }
            }

            return ret;
        }      

        /// <summary>
        /// Reads the block-protection bits without changing them. protection returns the raw
        /// register byte, so UBurn_LockFlash can write it back later; for NOR it stays zero if the
        /// read fails. isLocked is true only when the read succeeds and a bit under the
        /// block-protect mask is set.
        /// </summary>
        private int UBurn_CheckFlashLock(
            out bool isLocked,
            out byte protection)
        {
            int ret;
            protection = 0;
            isLocked = false;

            if (UBurn_IsNand())
            {
                byte blkprot = FlashUtils.NAND_REG_PROTECTION_BP_MASK;
                // Winbond and Micron parts use their own block-protect mask within the same
                // protection feature register.
                if ((mDeviceInfo.FlashMID == FlashUtils.NAND_MFG_WINBOND) || (mDeviceInfo.FlashMID == FlashUtils.NAND_MFG_MICRON))
                {
                    blkprot = FlashUtils.NAND_REG_PROTECTION_BP_MASK_WINBOND_MICRON;
                }
                ret = mUBurn.NAND_ReadStatusRegister(FlashUtils.NAND_CMD_GET_FEATURES, FlashUtils.NAND_REG_PROTECTION, out protection);
                if ((ret == UErrno.OK) && ((protection & blkprot) != 0))
                {
                    isLocked = true;
                }
            }
            else
            {
                // The buffer holds two bytes, but only one is requested, and rdr[0] receives
                // status register 1.
                byte[] rdr = new byte[2];
                byte blkprot = FlashUtils.NOR_STATUS_REGISTER1_BP_MASK;
                ret = mUBurn.NOR_ReadStatusRegister(ref rdr, FlashUtils.NOR_CMD_READ_STATUS_REGISTER1, 1);
                if (ret == UErrno.OK)
                {
                    protection = rdr[0];
                    if ((protection & blkprot) != 0)
                    {
                        isLocked = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the protection and applies the policy; isErase picks the erase or the download
        /// setting. Prompt asks the user, and the answer replaces the setting for this call. Unlock
        /// clears the protection and sets needUnlock, so the caller restores the saved byte
        /// afterwards. Abort returns SYS_CANCEL, and any other value goes on with the protection in
        /// place. A read or unlock error is returned unchanged; otherwise the result is OK.
        /// </summary>
        private int UBurn_CheckAndProcessFlashLock(bool isErase, out bool needUnlock, out byte protection)
        {
            int ret;
            bool locked;
            int processSwitch = isErase ? mRtSettings.FlashProtectionProcessForErase : mRtSettings.FlashProtectionProcessForDownload;

            needUnlock = false;
            protection = 0;
           
            ret = UBurn_CheckFlashLock(out locked, out protection);
            if (ret != UErrno.OK)
            {
                Download_UpdateLog(String.Format("ERROR: Flash protection check fail({0})!\n", ret));
                return ret;
            }

            if (locked)
            {
                Download_UpdateLog("WARNING: Flash block protection detected!\n");

                if (processSwitch == RtSettings.FlashProtectionProcessPrompt)
                {
                    // The dialog's answer decides this call. It changes the stored setting only
                    // when the user asks to remember it.
                    processSwitch = ConfirmFlashProtectionProcess(protection, isErase);
                }

                if (processSwitch == RtSettings.FlashProtectionProcessUnlock)
                {
                    needUnlock = true;
                    Download_UpdateLog("Remove the flash block protection...\n");
                    ret = UBurn_UnlockFlash();
                    if (ret != UErrno.OK)
                    {
                        Download_UpdateLog("ERROR: Fail to remove the flash block protection!\n");
                        return ret;
                    }
                }
                else if (processSwitch == RtSettings.FlashProtectionProcessAbort)
                {
                    Download_UpdateLog("WARNING: Operation aborted for block protection.\n");
                    return UErrno.SYS_CANCEL;
                }
                else
                {
                    Download_UpdateLog("WARNING: Trying to operate with block protection!\n");
                }
            }

            return UErrno.OK;

        }

        /// <summary>
        /// Unlocking writes zero to the whole protection or status register, not only the protect
        /// bits.
        /// </summary>
        private int UBurn_UnlockFlash()
        {
            return UBurn_LockFlash(0);
        }
        
        /// <summary>
        /// Writes protection as the full register byte: the NAND protection feature through SET
        /// FEATURES, or NOR status register 1 as a one-byte write. UBurnWorker_DoWork passes the
        /// byte UBurn_CheckFlashLock read, which puts the original value back.
        /// </summary>
        private int UBurn_LockFlash(byte protection)
        {
            int ret;

            if (UBurn_IsNand())
            {
                ret = mUBurn.NAND_WriteStatusRegister(FlashUtils.NAND_CMD_SET_FEATURES, FlashUtils.NAND_REG_PROTECTION, protection);
            }
            else
            {
                byte[] protections = new byte[1];
                protections[0] = protection;
                ret = mUBurn.NOR_WriteStatusRegister(FlashUtils.NOR_CMD_WRITE_STATUS_REGISTER1, 1, protections);
            }

            return ret;
        }

        /// <summary>
        /// Shows the confirm dialog modally, passing the state of the matching menu item as
        /// remember. If the form reports that the choice should be remembered, the action is stored
        /// in mRtSettings and the menu item is checked. Later checks then use the stored action
        /// without a prompt, unless it is the prompt setting itself. The chosen action is returned
        /// either way.
        /// </summary>
        private int HandleConfirmFlashProtectionProcess(byte protection, bool isErase)
        {
            int ret;
            bool remember = isErase ? rememberFlashProtectionProcessForEraseToolStripMenuItem.Checked : rememberFlashProtectionProcessForDownloadToolStripMenuItem.Checked;
            using (FlashProtectionProcessConfirmForm form = new FlashProtectionProcessConfirmForm(this, protection, remember))
            {
                form.ShowDialog();
                if (form.RememberFollowUpAction)
                {
                    if (isErase)
                    {
                        mRtSettings.FlashProtectionProcessForErase = form.FollowUpAction;
                        rememberFlashProtectionProcessForEraseToolStripMenuItem.Checked = true;
                    }
                    else
                    {
                        mRtSettings.FlashProtectionProcessForDownload = form.FollowUpAction;
                        rememberFlashProtectionProcessForDownloadToolStripMenuItem.Checked = true;
                    }
                }
                ret = form.FollowUpAction;
            }

            return ret;
        }

        private int ConfirmFlashProtectionProcess(byte protection, bool isErase)
        {
            int ret = UErrno.OK;
            // From the worker thread, Invoke runs the dialog on the UI thread and blocks the
            // worker until it closes, so the download waits for the answer. On the UI thread the
            // dialog is shown directly.
            if (this.InvokeRequired)
            {
                ret = (int)this.Invoke(new ConfirmFlashProtectionDelegate(HandleConfirmFlashProtectionProcess), new object[] { protection, isErase });
            }
            else
            {
                ret = HandleConfirmFlashProtectionProcess(protection, isErase);
            }
            return ret;
        }

        /// <summary>
        /// Runs off the UI thread. The steps go in order, and the first failure ends the run with
        /// its code in e.Result: activate, handshake, flashloader download, activate again, device
        /// query, flash-protection policy, image download, then an optional reset. Cancellation is
        /// checked at several points between steps and yields SYS_CANCEL. Any exception becomes
        /// SYS_UNKNOWN and is written only to the console.
        /// </summary>
        private void UBurnWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int ret;
            int ret2 = UErrno.OK;

            try
            {
                /* Select USB interface */
                ret = UBurn_Activate();
                if (ret != UErrno.OK)
                {
                    e.Result = ret;
                    return;
                }

                /* Prepare for the download */
                UpdateProgress(0);
                Download_UpdateLog("USB download started...\n");
                
                if (mUBurnWorker.CancellationPending)
                {
                    e.Result = UErrno.SYS_CANCEL;
                    return;
                }

                /* Handshake */
                ret = UBurn_Handshake();
                if (ret != UErrno.OK)
                {
                    Download_UpdateLog("ERROR: Handshake fail!\n");
                    e.Result = ret;
                    return;
                }

                /* Download flashloader */
                ret = UBurn_DownloadFloader();
                if (ret != UErrno.OK)
                {
                    e.Result = ret;
                    Download_UpdateLog("ERROR: Flashloader download fail!\n");
                    return;
                }
                
                if (mUBurnWorker.CancellationPending)
                {
                    e.Result = UErrno.SYS_CANCEL;
                    return;
                }

                /* Select USB interface */
                ret = UBurn_Activate();
                if (ret != UErrno.OK)
                {
                    e.Result = ret;
                    Download_UpdateLog("ERROR: Flashloader boot fail!\n");
                    return;
                }
                
                if (mUBurnWorker.CancellationPending)
                {
                    e.Result = UErrno.SYS_CANCEL;
                    return;
                }

                /* Get basic device info */
                ret = UBurn_QueryDeviceInfo();
                if (ret != UErrno.OK)
                {
                    e.Result = ret;
                    Download_UpdateLog("ERROR: Device query fail!\n");
                    return;
                }
                
                if (mUBurnWorker.CancellationPending)
                {
                    e.Result = UErrno.SYS_CANCEL;
                    return;
                }

                byte protection;
                bool needUnlock;
                ret = UBurn_CheckAndProcessFlashLock(false, out needUnlock, out protection);
                if (ret != UErrno.OK)
                {
                    e.Result = ret;
                    return;
                }

                // Timing starts only here, so the displayed time covers the image download and any
                // erase it does, not the set-up steps.
                mStopwatch.Start();

                ret = UBurn_DownloadImage();

                // The saved protection is written back even when the download failed, so an unlock
                // requested by the policy is undone in both cases.
                if (needUnlock)
                {
                    Download_UpdateLog("Restore the flash block protection...\n");
                    ret2 = UBurn_LockFlash(protection);
                    if (ret2 != UErrno.OK)
                    {
                        Download_UpdateLog(String.Format("ERROR: Fail to restore the flash block protection ({0})!\n", ret2));
                    }
                }

                // A download error takes precedence over a restore error in the result, but a
                // restore error alone still fails the run.
                if (ret != UErrno.OK)
                {                   
                    e.Result = ret;
                    return;
                }

                if (ret2 != UErrno.OK)
                {
                    e.Result = ret2;
                    return;
                }

                e.Result = UErrno.OK;

                // A cancel that arrives after a good download leaves the result OK and only skips
                // the reset.
                if (mUBurnWorker.CancellationPending)
                    return;
                
                /* Reset and run */
                if (toolStripMenuItem_ResetAfterDownload.Checked)
                {
                    // A failed reset is logged as a warning and does not change the OK result.
                    ret = mUBurn.NextOperation(1, 0);
                    if (ret != UErrno.OK)
                    {
                        Download_UpdateLog("WARNING: Device reset fail!\n");
                    }
                    
                }
            }
            catch (Exception ex)
            {
                e.Result = UErrno.SYS_UNKNOWN;
                Console.WriteLine("USB download exception: " + ex.Message);
            }

        }

        /// <summary>
        /// Sends the flashloader file in 2048-byte chunks to consecutive addresses from imageAddr,
        /// each with Transfer's last flag set to true. It stops at the first error or once the
        /// bytes sent reach the file length. An empty file sends nothing and returns OK. The
        /// outcome is written only to the console.
        /// </summary>
        private int UBurn_TxFloaderData(string imagePath, UInt32 imageAddr)
        {
            int ret = UErrno.OK;
            byte[] buf = new byte[2048];
            long TXsum = 0;
            long totalLen;
            int rlen;

            using (Stream syncStream = System.IO.File.Open(imagePath, FileMode.Open, FileAccess.Read))
            {
                UInt32 addr = imageAddr;
                totalLen = syncStream.Length;
                TXsum = 0;
                rlen = syncStream.Read(buf, 0, 2048);
                while (rlen > 0)
                {
                    ret = mUBurn.Transfer(buf, 0, rlen, 2048, addr, true);
                    if (ret != UErrno.OK)
                    {
                        break;
                    }

                    TXsum += rlen;
                    // Stopping on the byte count ends the loop without another Read after the last
                    // chunk.
                    if (TXsum >= totalLen)
                    {
                        break;
                    }

                    // The address advances by the bytes actually read, which can be fewer than
                    // 2048 for the last chunk.
                    addr += (UInt32)rlen;
                    rlen = syncStream.Read(buf, 0, 2048);
                }

                syncStream.Close();
            }

            if (ret == UErrno.OK)
            {
                Console.WriteLine("Floader TX done: image length = {0} TX size = {1}", totalLen, TXsum);
            }
            else
            {
                Console.WriteLine("Floader TX fail: image length = {0} TX size = {1} error = {2}", totalLen, TXsum, UErrno.GetErrorText(ret));
            }

            return ret;
        }

        /// <summary>
        /// Rounds down to the start of the NAND block. With 0x20000-byte blocks, 0x45000 becomes
        /// 0x40000.
        /// </summary>
        private UInt32 UBurn_GetBlockAlignedNandAddress(UInt32 address)
        {
            return address - (address % mDeviceInfo.FlashBlockSize);
        }

        /// <summary>
        /// Writes one image page by page: each Read asks for FlashPageSize bytes into a 4096-byte
        /// buffer, and Transfer is given that page size. NAND writes start at the block-aligned
        /// start and can skip bad blocks, while NOR writes go to consecutive addresses. Progress
        /// goes to progressBar1 and the outcome to the log, and the first error not recovered from
        /// is returned.
        /// </summary>
        private int UBurn_TxImageData(string imageName, string imagePath, UInt32 startAddr, UInt32 endAddr)
        {
            int ret = UErrno.OK;
            byte[] buf = new byte[4096];
            int tlen = (int)mDeviceInfo.FlashPageSize;
            long TXsum = 0;
            long imageLen;
            int rlen;

            using (Stream syncStream = System.IO.File.Open(imagePath, FileMode.Open, FileAccess.Read))
            {
                Download_UpdateLog(imageName + " download...\n");
                UpdateProgressLabel(imageName + ":");

                imageLen = syncStream.Length;

                Console.WriteLine("Image {0} TX: length = 0x{1:X} startAddr = 0x{2:X} endAddr = 0x{3:X}", imageName, imageLen, startAddr, endAddr);

                TXsum = 0;
                rlen = syncStream.Read(buf, 0, tlen);

                if (UBurn_IsNand())
                {
                    UInt32 alignedAddr = UBurn_GetBlockAlignedNandAddress(startAddr);
                    UInt32 addr = alignedAddr;

                    while (rlen > 0)
                    {
                        // Checked before every page, including after a skip to the next block.
                        // Skipping bad blocks can therefore push the write past endAddr and end it
                        // with SYS_OVERRANGE.
                        if (addr >= endAddr)
                        {
                            Console.WriteLine("Image TX fail: overrange addr = 0x{0:X} end addr = 0x{1:X}", addr, endAddr);
                            ret = UErrno.SYS_OVERRANGE;
                            break;
                        }

                        ret = mUBurn.Transfer(buf, 0, rlen, tlen, addr, false);
                        if (ret == UErrno.OK)
                        {
                            alignedAddr = UBurn_GetBlockAlignedNandAddress(addr);
                            addr += mDeviceInfo.FlashPageSize;
                            UInt32 nextAlignedAddr = UBurn_GetBlockAlignedNandAddress(addr);
                            TXsum += rlen;

                            /* Only the programming progress per block for NAND to improve performance */
                            if (nextAlignedAddr > alignedAddr)
                            {
                                UpdateProgress((Int32)((100 * TXsum) / imageLen));
                            }
                            // The final page forces the bar to 100, whether or not it closed a
                            // block.
                            if (TXsum >= imageLen)
                            {
                                UpdateProgress(100);
                                Console.WriteLine("Image TX done: image length = 0x{0:X} TX size = 0x{1:X}", imageLen, TXsum);
                                break;
                            }
                            rlen = syncStream.Read(buf, 0, tlen);
                        }
                        else if ((ret == UErrno.DEV_NAND_WORN_BLOCK) || (ret == UErrno.DEV_NAND_BAD_BLOCK))
                        {
                            /* Handle program page error, rollback to last page */
                            Console.WriteLine("STX rollback from ADDR=0x{0:X8} txSum={1:X}", addr, TXsum);
                            // On a worn or bad block the whole block is given up. The stream is
                            // rewound to the data meant for the block start, TXsum drops by the
                            // pages already counted there, and writing resumes at the next block.
                            // Example with 0x800-byte pages and 0x20000-byte blocks: a failure at
                            // 0x21000 gives rbackSize 0x1000 + 0x800 = 0x1800 and TXsum drops by
                            // 0x1000. The page meant for 0x20000 is then read again and written to
                            // 0x40000.
                            alignedAddr = UBurn_GetBlockAlignedNandAddress(addr);
                            Int64 rbackSize = (Int64)(addr - alignedAddr) + rlen;
                            if (addr > alignedAddr)
                            {
                                TXsum -= (addr - alignedAddr);
                            }
                            syncStream.Seek(-rbackSize, SeekOrigin.Current);
                            addr = alignedAddr + mDeviceInfo.FlashBlockSize;
                            rlen = syncStream.Read(buf, 0, tlen);
                            Console.WriteLine("STX rollback to ADDR=0x{0:X8} with SIZE=0x{1:X8} txSum={2:X}", addr, rbackSize, TXsum);
                        }
                        else
                        {
                            // Any other error ends the loop with ret kept as the result.
                            Console.WriteLine("Fail to TX image {0}: {1}", imageName, ret);
                            break;
                        }
                    }
                }
                else
                {
                    // The NOR path has no block handling. The address and count advance by the
                    // bytes read, and progress updates after every chunk; for example, 0x800 of
                    // 0x2000 bytes shows 25.
                    UInt32 addr = startAddr;
                    while (rlen > 0)
                    {
                        ret = mUBurn.Transfer(buf, 0, rlen, tlen, addr, false);
                        if (ret != UErrno.OK)
                        {
                            Console.WriteLine("Image TX error: addr = {0:X8} TX size = {1:X}", addr, TXsum);
                            break;
                        }

                        addr += (UInt32)rlen;

                        TXsum += rlen;
                        UpdateProgress((Int32)((100 * TXsum) / imageLen));
                        if (TXsum >= imageLen)
                        {
                            Console.WriteLine("Image TX done: image length = 0x{0:X} TX size = 0x{1:X}", imageLen, TXsum);
                            break;
                        }

                        rlen = syncStream.Read(buf, 0, tlen);
                    }
                }

                if (ret == UErrno.OK)
                {
                    Download_UpdateLog(imageName + " download done.\n");
                }
                else
                {
                    Download_UpdateLog(String.Format("ERROR: " + imageName + " download fail, {0}!\n", UErrno.GetErrorText(ret)));
                }

                syncStream.Close();
            }

            return ret;
        }

        private int UBurn_Handshake()
        {
            // Passes the handshake code through unchanged, and only codes other than OK and
            // SYS_TIMEOUT are written to the console. Callers treat any code but OK as a failure,
            // a timeout included.
            int ret = UErrno.OK;
            ret = mUBurn.Handshake();
            switch (ret)
            {
                case UErrno.OK:
                    /* Handshake successful */
                    break;
                case UErrno.SYS_TIMEOUT:
                    /* Handshake timed out, may be it is beyond boot period */
                    break;
                default:
                    Console.WriteLine("Handshake fail: {0}", UErrno.GetErrorText(ret));
                    break;
            }
            return ret;
        }

        private int UBurn_DownloadFloader()
        {
            // Calls mUBurn.Reset, then sends the profile's flashloader file to its load address.
            // EndTransfer is called only if every chunk went through.
            int ret = UErrno.OK;

            mUBurn.Reset();

            Console.WriteLine("Download flashloader");

            ret = UBurn_TxFloaderData(mDeviceProfile.Floader, mDeviceProfile.FloaderAddress);
            if (ret == UErrno.OK)
            {
                ret = mUBurn.EndTransfer();
            }

            return ret;
        }

        private int UBurn_DownloadImage()
        {
            // Downloads every enabled row in table order. When ProgramConfig has no bits under
            // CFG_FLASH_ERASE_STRATEGY_MASK, the ranges are erased here first. Each image is
            // written and then checksummed, and the first failure ends the loop with its code.
            // Cancellation returns SYS_CANCEL between rows and between the write and the checksum.
            int ret = UErrno.OK;
            int numImages = 0;
            bool isEraseFlash = false;

            if ((mRtSettings.ProgramConfig & UBurn.CFG_FLASH_ERASE_STRATEGY_MASK) == 0)
            {
                /* No embedded erase support, do erase operation in the loader */
                isEraseFlash = true;
            }
            
            mUBurn.Reset();

            if (mUBurnWorker.CancellationPending)
                return UErrno.SYS_CANCEL;
                
            if (isEraseFlash)
            {
                ret = UBurn_EraseFlash();
                // A SYS_CANCEL from the erase is not logged as an error, and the check that
                // follows returns it.
                if (ret != UErrno.OK && ret != UErrno.SYS_CANCEL)
                {
                    Download_UpdateLog(String.Format("ERROR: Erase flash fail, {0}!\n", UErrno.GetErrorText(ret)));
                    return ret;
                }
            }

            if (mUBurnWorker.CancellationPending)
                return UErrno.SYS_CANCEL;

            /* Transfer each image */
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (mUBurnWorker.CancellationPending)
                    return UErrno.SYS_CANCEL;

                if ((bool)row.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                {
                    UInt32 startAddr = Convert.ToUInt32((string)row.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue, 16);
                    UInt32 endAddr = Convert.ToUInt32((string)row.Cells[ImageDownloadTableColumnIndexEndAddress].FormattedValue, 16);
                    string imagePath = (string)row.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue;
                    string imageName = (string)row.Cells[ImageDownloadTableColumnIndexImageName].FormattedValue;

                    // numImages counts the rows attempted, including one that fails, and only
                    // chooses between the two closing log lines. With no enabled rows the result
                    // stays OK.
                    numImages ++;

                    ret = UBurn_TxImageData(imageName, imagePath, startAddr, endAddr);

                    if (ret != UErrno.OK)
                        break;

                    if (mUBurnWorker.CancellationPending)
                        return UErrno.SYS_CANCEL;

                    ret = UBurn_Checksum(startAddr, endAddr, imagePath);
                    if (ret != UErrno.OK)
                    {
                        Download_UpdateLog(String.Format("ERROR: {0} checksum fail, {1}!\n", imageName, UErrno.GetErrorText(ret)));
                        break;
                    }
                    
                }
            }

            if (numImages == 0)
            {
                Download_UpdateLog("No images selected!\n");
            }
            else if ((ret == UErrno.OK) && (numImages > 0))
            {
                Download_UpdateLog("All images download done.\n");
            }

            return ret;
        }

        /* Erase each enabled image's range before the transfer, as EraseFlashFromXmodem does for UART */
        private int UBurn_EraseFlash()
        {
            // Erases each enabled row from its start address. On NAND, or for a row with the
            // full-erase cell checked, the erase runs up to the end address. Otherwise only the
            // sectors the image covers are erased, rounded up to 4 KiB. It stops at the first
            // error.
            int ret = UErrno.OK;

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (mUBurnWorker.CancellationPending)
                    return UErrno.SYS_CANCEL;

                if ((bool)row.Cells[ImageDownloadTableColumnIndexEnabled].FormattedValue)
                {
                    UInt32 startAddr = Convert.ToUInt32((string)row.Cells[ImageDownloadTableColumnIndexStartAddress].FormattedValue, 16);
                    UInt32 endAddr;
                    if (UBurn_IsNand() || (bool)row.Cells[ImageDownloadTableColumnIndexFullErase].FormattedValue)
                    {
                        endAddr = Convert.ToUInt32((string)row.Cells[ImageDownloadTableColumnIndexEndAddress].FormattedValue, 16);
                    }
                    else
                    {
                        long imageLen = new FileInfo((string)row.Cells[ImageDownloadTableColumnIndexImagePath].FormattedValue).Length;
                        // Rounds the image's last byte up to the next 4 KiB boundary. Start 0x1000
                        // with a 0x1801-byte image gives a last byte of 0x2800, and (0x2800 >> 12)
                        // + 1 = 3, shifted back, gives 0x3000.
                        endAddr = (UInt32)(((((long)startAddr + imageLen - 1) >> 12) + 1) << 12);
                    }

                    if (UBurn_IsNand())
                    {
                        Download_UpdateLog(String.Format("NAND erase 0x{0:X8} - 0x{1:X8}, {2}KB.\n", startAddr, endAddr, (endAddr - startAddr) / 1024));
                        // The NAND erase length is passed as the page count NAND_GetSizeInPage
                        // returns for the byte range.
                        ret = mUBurn.NAND_EraseFlash(startAddr, mUBurn.NAND_GetSizeInPage(endAddr - startAddr), false);
                    }
                    else
                    {
                        Download_UpdateLog(String.Format("NOR erase 0x{0:X8} - 0x{1:X8}, {2}KB.\n", startAddr, endAddr, (endAddr - startAddr) / 1024));
                        // NOR takes a count of 4096-byte sectors, so the range 0x1000-0x3000
                        // erases 2.
                        ret = mUBurn.NOR_EraseFlash(startAddr, (endAddr - startAddr) / 4096);
                    }

                    if (ret != UErrno.OK)
                        break;
                }
            }

            return ret;
        }

        /* Compare the device's checksum of the range just written with the image's own */
        private int UBurn_Checksum(UInt32 startAddr, UInt32 endAddr, string imagePath)
        {
            int ret;
            uint result = 0;
            // expected is computed on the host from the file. size is the file length, not the
            // whole range, so only the written bytes are compared.
            uint expected = CalculateChecksum(imagePath);
            uint size = (uint)new FileInfo(imagePath).Length;

            if (UBurn_IsNand())
            {
                /* The device sums whole pages: the last page is padded with 0xFF */
                uint paddedSize = mUBurn.NAND_GetSizeInPage(size) * mDeviceInfo.FlashPageSize;
                for (uint i = size; i < paddedSize; i++)
                {
                    // Each padding byte 0xFF is added in its byte lane of a 32-bit word, with i %
                    // 4 choosing the shift, and the sum wraps as uint. Example: a 5-byte image in
                    // 8-byte pages adds 0xFF00, 0xFF0000 and 0xFF000000 for i = 5, 6 and 7.
                    expected += (uint)0xFF << (int)((i % 4) * 8);
                }
                ret = mUBurn.NAND_CalculateChecksum(startAddr, endAddr, size, out result);
            }
            else
            {
                ret = mUBurn.NOR_CalculateChecksum(ref result, startAddr, size);
            }

            // A device error keeps its own code. A good read whose sum differs from the image's
            // becomes SYS_CHK.
            if (ret == UErrno.OK && result != expected)
            {
                Console.WriteLine("Checksum mismatch: device 0x{0:X8} image 0x{1:X8}", result, expected);
                ret = UErrno.SYS_CHK;
            }

            return ret;
        }
    }
}
