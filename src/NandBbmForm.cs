/*
 * Scans a NAND flash over USB for bad and weak blocks, shows one grid row per block, and lets the
 * user mark checked blocks bad or good on the device. The Scan button opens the port, queues a
 * modal progress dialog and starts the scan worker. The worker prepares the device, posts the
 * flash info, then walks the blocks, posting each row and a progress value to the UI thread. Each
 * row keeps its block index in Row.Tag and its status code in Cells[1].Tag, and the mark worker
 * and the filter checkbox both read these. Closing the form requests cancellation of both workers
 * and closes the port.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace ImageTool
{
    public partial class NandBbmForm : Form
    {
        /// <summary>
        /// Result codes the workers store in e.Result; the completion handlers branch three ways on
        /// them: OK, cancelled, or any other value.
        /// </summary>
        private const int ErrorOk = UErrno.OK;
        private const int ErrorAbort = UErrno.SYS_CANCEL;
        private const int ErrorInternal = UErrno.SYS_UNKNOWN;

        /// <summary>
        /// Device link handed to the constructor; every port open/close, device-info query and NAND
        /// command in this form goes through it.
        /// </summary>
        private DownloadInterface mDownloadInterface;
        /// <summary>
        /// Modal progress dialog. It is non-null from its creation in the action queued by
        /// button_Scan_Click until UpdateScanProgress or HandleScanDone closes it. Both set it to
        /// null, so whichever runs later skips the close.
        /// </summary>
        private WaitForm mWaitForm;

        /// <summary>
        /// Blanks the eight info labels so that values from an earlier scan do not stay on screen
        /// if this scan fails before UpdateFlashInfo runs.
        /// </summary>
        private void ResetFlashInfo()
        {
            label_Mfg.Text = "";
            label_Model.Text = "";
            label_Capacity.Text = "";
            label_PageSize.Text = "";
            label_OobSize.Text = "";
            label_BlockSize.Text = "";
            label_Luns.Text = "";
            label_Targets.Text = "";
        }

        /// <summary>
        /// InitializeComponent must run first so that dataGridView exists before its DoubleBuffered
        /// property is set.
        /// </summary>
        public NandBbmForm(DownloadInterface iDownload)
        {
            InitializeComponent();
            this.mDownloadInterface = iDownload;
            // Turn on the DoubleBuffered property on the DataGridView using reflection
            dataGridView.GetType().GetProperty("DoubleBuffered",BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dataGridView, true, null);
        }

        /// <summary>
        /// Runs on the UI thread. A value of 100, or any negative value, closes the dialog. If the
        /// dialog is already gone, the update is dropped.
        /// </summary>
        private void UpdateScanProgress(int progress)
        {
            if (mWaitForm != null) {
                mWaitForm.UpdateProgress(progress);
                if(progress == 100 || progress < 0) {
                    mWaitForm.Close();
                    mWaitForm = null;
                }
            }
        }

        /// <summary>
        /// The scan worker calls this. BeginInvoke posts the update without waiting, so the scan
        /// loop never blocks on the UI thread.
        /// </summary>
        private void HandleUpdateScanProgress(int progress)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new UpdateScanProgressDelegate(UpdateScanProgress), new object[] { progress });
                return;
            }
            UpdateScanProgress(progress);
        }

        /// <summary>
        /// Queries the device info on each call. Example with a 131072-byte block and a 2048-byte
        /// page for block 3: addr = 3*131072 + FLASH_BASE_ADDR, and page = 3*64 = 192, printed as
        /// 0x0000C0, followed by the plain block number 3.
        /// </summary>
        private string GetBlockAddressDisplayText(uint block) {
            UDeviceInfo deviceInfo = mDownloadInterface.Download_UsbGetDeviceInfo();
            uint addr = block * deviceInfo.FlashBlockSize + UBurn.FLASH_BASE_ADDR;
            uint page = block * (deviceInfo.FlashBlockSize / deviceInfo.FlashPageSize);
            return string.Format("0x{0:X8} (0x{1:X6} - {2})", addr, page, block);
        }

        /// <summary>
        /// Runs on the UI thread. If the port fails to open, it returns without a message. Only USB
        /// connections go on to scan.
        /// </summary>
        private void button_Scan_Click(object sender, EventArgs e)
        {
            ResetFlashInfo();

            if (!mDownloadInterface.Download_OpenSerialPort()) {
                return;
            }
            if (!mDownloadInterface.Download_IsUsb()) {
                // Closes the port it just opened before warning, so a refused UART connection does
                // not leave the port held.
                mDownloadInterface.Download_CloseSerialPort();
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND operations via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                return;
            }

            // ShowDialog blocks until the dialog closes, so it is queued instead of called inline,
            // and the handler reaches RunWorkerAsync. Because this action is queued before the
            // worker starts, it runs ahead of any update the worker posts. The dialog's modal loop
            // then keeps processing those updates.
            BeginInvoke(new Action(() => {
                dataGridView.SuspendLayout();
                dataGridView.Rows.Clear();
                dataGridView.ResumeLayout();
                mWaitForm = new WaitForm();
                if (checkBox_CheckWeakBlocks.Checked) {
                    mWaitForm.UpdateNote("Scan entire NAND flash for bad blocks and weak blocks...");
                }
                else {
                    mWaitForm.UpdateNote("Scan entire NAND flash for bad blocks...");
                }

                mWaitForm.UpdateProgress(0);
                mWaitForm.ShowDialog(this);
            }));

            backgroundWorker_Scan.RunWorkerAsync();
        }

        /// <summary>
        /// Integer division turns bytes into display units. For example, a capacity of 268435456
        /// shows as 256 MB, and a block size of 131072 shows as 128 KB.
        /// </summary>
        private void UpdateFlashInfo(UDeviceInfo deviceInfo)
        {
            label_Mfg.Text = deviceInfo.FlashMFG;
            label_Model.Text = deviceInfo.FlashModel;
            label_Capacity.Text = string.Format("{0}", deviceInfo.FlashCapacity / 1024 / 1024);
            label_PageSize.Text = string.Format("{0}", deviceInfo.FlashPageSize);
            label_OobSize.Text = string.Format("{0}", deviceInfo.FlashOobSize);
            label_BlockSize.Text = string.Format("{0}", deviceInfo.FlashBlockSize / 1024);
            label_Luns.Text = string.Format("{0}", deviceInfo.FlashLunsPerTarget);
            label_Targets.Text = string.Format("{0}", deviceInfo.FlashTargets);
        }

        /// <summary>
        /// Row builder for the plain bad-block scan. Any nonzero status counts as bad. Cells[1].Tag
        /// is stored as DEV_NAND_BAD_BLOCK or OK, so the mark worker and the filter see the same
        /// codes as after a detailed scan.
        /// </summary>
        private void UpdateFlashBlockInfo(uint block, byte status)
        {
            dataGridView.SuspendLayout();
            int rowIdx = dataGridView.Rows.Add();
            DataGridViewRow row = dataGridView.Rows[rowIdx];

            // The block index stays boxed as uint. The mark worker unboxes it with (uint), and
            // that cast must match this exact type.
            row.Tag = block;
            // Follows the filter checkbox as it is when the row is added;
            // checkBox_ShowBadAndWeakBlocksOnly_CheckedChanged reapplies the filter to all rows
            // later.
            row.Visible = !checkBox_ShowBadAndWeakBlocksOnly.Checked || status != 0;
            row.Cells[1].Value = GetBlockAddressDisplayText(block);
            row.Cells[1].Tag = (status != 0) ? UErrno.DEV_NAND_BAD_BLOCK : UErrno.OK;
            if (status != 0) {
                row.Cells[1].Style.BackColor = Color.Red;
            }
            dataGridView.ResumeLayout();
        }

        /// <summary>
        /// Row builder for the weak-block scan. It colours the address cell by block status and,
        /// for bit-flip statuses, colours each page cell by its own 2-bit status.
        /// </summary>
        private void UpdateFlashDetailedBlockInfo(uint block, byte blockStatus, ulong[] pageStatus)
        {
            UDeviceInfo deviceInfo = mDownloadInterface.Download_UsbGetDeviceInfo();

            dataGridView.SuspendLayout();
            int rowIdx = dataGridView.Rows.Add();
            DataGridViewRow row = dataGridView.Rows[rowIdx];

            row.Tag = block;
            row.Visible = !checkBox_ShowBadAndWeakBlocksOnly.Checked || blockStatus != 0;
            row.Cells[1].Value = GetBlockAddressDisplayText(block);
            // Stored as int because readers unbox it with (int), and unboxing a boxed byte as int
            // would throw.
            row.Cells[1].Tag = (int)blockStatus;

            // Bad is red, and the bit-flip levels are yellow, orange and brown. Any other nonzero
            // status is drawn gray and keeps its raw code in the Tag.
            if (blockStatus != 0) {
                if (blockStatus == UErrno.DEV_NAND_BAD_BLOCK) {
                    row.Cells[1].Style.BackColor = Color.Red;
                }
                else if (blockStatus == UErrno.DEV_NAND_BITFLIP_WARN) {
                    row.Cells[1].Style.BackColor = Color.Yellow;
                }
                else if (blockStatus == UErrno.DEV_NAND_BITFLIP_ERROR) {
                    row.Cells[1].Style.BackColor = Color.Orange;
                }
                else if (blockStatus == UErrno.DEV_NAND_BITFLIP_FATAL) {
                    row.Cells[1].Style.BackColor = Color.Brown;
                }
                else {
                    row.Cells[1].Style.BackColor = Color.Gray;
                }
            }

            // Page cells are painted only for the three bit-flip levels; bad and other blocks
            // leave their page cells uncoloured.
            if (blockStatus == UErrno.DEV_NAND_BITFLIP_WARN || blockStatus == UErrno.DEV_NAND_BITFLIP_ERROR || blockStatus == UErrno.DEV_NAND_BITFLIP_FATAL) {
                // 2 bits per page, 32 pages in each 64-bit word: the two words hold 64 pages
                int pageStatusBits = 0;

                // Stops at the lower of the block's page count and 64, because the grid has 64
                // page columns. Column 2+i skips the checkbox and address columns.
                for (int i = 0; i < deviceInfo.FlashPagesPerBlock && i < 64; ++i) {
                    if (i < 32) {
                        pageStatusBits = (int)((pageStatus[0] >> (i * 2)) & UBurn.NAND_PAGE_STATUS_MASK);
                    } else {
                        // Example: page 37 sits in pageStatus[1] shifted right by (37-32)*2 = 10
                        // bits, then masked. Pages whose value matches none of the three levels
                        // keep the default cell colour.
                        pageStatusBits = (int)((pageStatus[1] >> (i - 32) * 2) & UBurn.NAND_PAGE_STATUS_MASK);
                    }

                    if (pageStatusBits == UBurn.NAND_PAGE_STATUS_WARN) {
                        row.Cells[2 + i].Style.BackColor = Color.Yellow;
                    }
                    else if (pageStatusBits == UBurn.NAND_PAGE_STATUS_ERROR) {
                        row.Cells[2 + i].Style.BackColor = Color.Orange;
                    }
                    else if (pageStatusBits == UBurn.NAND_PAGE_STATUS_FATAL) {
                        row.Cells[2 + i].Style.BackColor = Color.Brown;
                    }
                }
            }

            dataGridView.ResumeLayout();
        }

        /// <summary>
        /// Duration makes the result the absolute gap, so the argument order does not matter.
        /// Example: 2500 ms gives "2.5s", and exactly 1000 ms gives "1000ms".
        /// </summary>
        private string GetDateTimeDiff(DateTime dateBegin, DateTime dateEnd)
        {
            String timeDiff;
            TimeSpan ts1 = new TimeSpan(dateBegin.Ticks);
            TimeSpan ts2 = new TimeSpan(dateEnd.Ticks);
            TimeSpan ts3 = ts1.Subtract(ts2).Duration();
            if (ts3.TotalMilliseconds > 1000) {
                timeDiff = String.Format("{0}s", ts3.TotalMilliseconds / 1000);
            }
            else {
                timeDiff = String.Format("{0}ms", ts3.TotalMilliseconds);
            }

            return timeDiff;
        }

        /// <summary>
        /// Runs on a worker thread. It checks for cancellation before each device step and before
        /// each block. Any early exit stores the reason plus the counts so far in e.Result.
        /// </summary>
        private void backgroundWorker_Scan_DoWork(object sender, DoWorkEventArgs e)
        {
            int errorCode;
            uint badBlkCnt = 0;
            uint weakBlkCnt = 0;

            try {
                if (backgroundWorker_Scan.CancellationPending) {
                    e.Result = new NandBbmResult(ErrorAbort, 0, 0);
                    return;
                }

                // Receives the worker, which lets the prepare step take part in cancellation. Any
                // non-OK code ends the scan with that code.
                errorCode = mDownloadInterface.Download_UsbPrepare(backgroundWorker_Scan);
                if (errorCode != ErrorOk) {
                    e.Result = new NandBbmResult(errorCode, 0, 0);
                    return;
                }

                if (backgroundWorker_Scan.CancellationPending) {
                    e.Result = new NandBbmResult(ErrorAbort, 0, 0);
                    return;
                }

                UDeviceInfo deviceInfo = mDownloadInterface.Download_UsbGetDeviceInfo();
                // Posted asynchronously; the labels fill in while the scan continues.
                BeginInvoke(new UpdateFlashInfoDelegate(UpdateFlashInfo), new Object[] { deviceInfo });
                
                if (backgroundWorker_Scan.CancellationPending) {
                    e.Result = new NandBbmResult(ErrorAbort, 0, 0);
                    return;
                }

                // Total block count across all targets and LUNs. For example, 1 target with 1 LUN
                // of 2048 blocks gives 2048 loop passes.
                long blksTotal = deviceInfo.FlashTargets * deviceInfo.FlashLunsPerTarget * deviceInfo.FlashBlocksPerLun;
                uint pageAddr = 0;
                byte blkStatus;
                DateTime dateTimeBeforeScan = DateTime.Now;
                for (uint i = 0; i < blksTotal; i++)
                {
                    if (backgroundWorker_Scan.CancellationPending)
                    {
                        e.Result = new NandBbmResult(ErrorAbort, 0, 0);
                        return;
                    }

                    // Address of the block's first page. For example, with 64 pages per block,
                    // block 10 starts at page 640.
                    pageAddr = i * (deviceInfo.FlashBlockSize / deviceInfo.FlashPageSize);
                    // The checkbox is read again for each block and chooses the per-page status
                    // query or the plain bad-block query.
                    if (checkBox_CheckWeakBlocks.Checked) {
                        // A fresh array for each block, because the UI draws it later. Reusing one
                        // array would let the next block's read overwrite data that has not been
                        // drawn yet.
                        ulong[] pageStatusArray = new ulong[2];
                        errorCode = mDownloadInterface.Download_UsbCheckNandBlockStatus(pageAddr, out blkStatus, ref pageStatusArray);

                        if (errorCode == ErrorOk) {
                            BeginInvoke(new UpdateFlashDetailedBlockInfoDelegate(UpdateFlashDetailedBlockInfo), new Object[] { i, blkStatus, pageStatusArray });

                            // Only DEV_NAND_BAD_BLOCK counts as bad, and only the three bit-flip
                            // levels count as weak. Other nonzero statuses are drawn but counted
                            // in neither total.
                            if (blkStatus == UErrno.DEV_NAND_BAD_BLOCK) {
                                Console.WriteLine("Bad block detected: 0x{0:X8}", pageAddr);
                                badBlkCnt++;
                            } else if ((blkStatus == UErrno.DEV_NAND_BITFLIP_WARN) || (blkStatus == UErrno.DEV_NAND_BITFLIP_ERROR) || (blkStatus == UErrno.DEV_NAND_BITFLIP_FATAL)) {
                                Console.WriteLine("Weak block detected: 0x{0:X8}", pageAddr);
                                weakBlkCnt++;
                            }
                        }
                        else {
                            // A device error stops the whole scan, keeping the counts reached so
                            // far.
                            e.Result = new NandBbmResult(errorCode, badBlkCnt, weakBlkCnt);
                            return;
                        }
                    }
                    else {
                        errorCode = mDownloadInterface.Download_UsbCheckNandBadBlock(pageAddr, out blkStatus);
                        if (errorCode == ErrorOk) {
                            // In the plain mode, any nonzero status counts as a bad block.
                            if (blkStatus != 0) {
                                Console.WriteLine("Bad block detected: 0x{0:X8}", pageAddr);
                                badBlkCnt++;
                            }

                            BeginInvoke(new UpdateFlashBlockInfoDelegate(UpdateFlashBlockInfo), new Object[] { i, blkStatus });
                        }
                        else {
                            e.Result = new NandBbmResult(errorCode, badBlkCnt, weakBlkCnt);
                            return;
                        }

                    }
                    // Integer percentage. For example, with 2048 blocks, i=1023 gives 50, and the
                    // last block gives 100, which closes the dialog. With zero blocks the loop
                    // never runs, and HandleScanDone closes the dialog instead.
                    HandleUpdateScanProgress((int)((i + 1) * 100 / blksTotal));
                }

                string timeDiff = GetDateTimeDiff(dateTimeBeforeScan, DateTime.Now);
                Console.WriteLine("SCAN time eplased for {0} blocks: {1}", blksTotal, timeDiff);
                Console.WriteLine("* Bad blocks: {0}", badBlkCnt);
                Console.WriteLine("* Weak blocks: {0}", weakBlkCnt);

                e.Result = new NandBbmResult(ErrorOk, badBlkCnt, weakBlkCnt);
            } catch (System.Exception) {
                e.Result = new NandBbmResult(ErrorInternal, badBlkCnt, weakBlkCnt);
            }
        }

        /// <summary>
        /// Closes the dialog if it is still open, as on abort or error, where progress never
        /// reaches 100. Then it reports one of three outcomes: success with counts, aborted with a
        /// log entry only, or failure with the code and partial counts.
        /// </summary>
        private void HandleScanDone(NandBbmResult nandBbmResult)
        {
            try {
                if (mWaitForm != null) {
                    mWaitForm.Close();
                    mWaitForm = null;
                }

                if (nandBbmResult.ErrorCode == ErrorOk) {
                    if ((nandBbmResult.BadBlockCnt > 0) || (nandBbmResult.WeakBlockCnt > 0)) {
                        AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND scan done, {0} bad block(s) and {1} weak block(s) found!", nandBbmResult.BadBlockCnt, nandBbmResult.WeakBlockCnt);
                    }
                    else {
                        AlarmUtils.HandleAlarm(this, AlarmLevel.Info, "NAND scan done, no bad blocks nor weak blocks found.");
                    }

                    mDownloadInterface.Download_UpdateLog("NAND scan done.\n");
                }
                else if (nandBbmResult.ErrorCode == ErrorAbort) {
                    mDownloadInterface.Download_UpdateLog("NAND scan aborted!\n");
                }
                else {
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "NAND scan failed ({0}), {1} bad block(s) and {2} weak block(s) found before aborted!", nandBbmResult.ErrorCode, nandBbmResult.BadBlockCnt, nandBbmResult.WeakBlockCnt);
                    mDownloadInterface.Download_UpdateLog("ERROR: NAND scan failed!\n");
                }
            } catch (System.Exception ex) {
                Console.WriteLine("BBM exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Changes only the address cell colour after a mark: red for bad, or the window colour
        /// otherwise, which replaces any bit-flip colour.
        /// </summary>
        private void UpdateBlockStatus(DataGridViewRow row, bool bad)
        {
            dataGridView.SuspendLayout();
            if (bad) {
                row.Cells[1].Style.BackColor = Color.Red;
            }
            else {
                row.Cells[1].Style.BackColor = SystemColors.Window;
            }
            dataGridView.ResumeLayout();
        }

        /// <summary>
        /// Returns true at the first row whose checkbox is ticked. Hidden rows are included, since
        /// the loop visits every row.
        /// </summary>
        private bool CheckSelectedBlocks()
        {
            bool bSelected = false;

            foreach (DataGridViewRow row in dataGridView.Rows) {
                if ((bool)(row.Cells[0] as DataGridViewCheckBoxCell).FormattedValue) {
                    bSelected = true;
                    break;
                }
            }

            return bSelected;
        }

        /// <summary>
        /// Closes the port before posting the report, so the port is released whatever the scan
        /// result was.
        /// </summary>
        private void backgroundWorker_Scan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mDownloadInterface.Download_CloseSerialPort();

            NandBbmResult nandBbmResult = (e.Result as NandBbmResult);
            BeginInvoke(new ScanDoneDelegate(HandleScanDone), new Object[] { nandBbmResult });
        }

        /// <summary>
        /// Order matters: the selection check and confirmation come before the port is opened, so a
        /// cancelled request never touches the device. The worker argument true means mark bad.
        /// </summary>
        private void button_MarkBad_Click(object sender, EventArgs e)
        {
            if (!CheckSelectedBlocks()) {
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "No blocks selected, ignored!");
                return;
            }

            if (ConfirmDialog.Show(this, "You are going to mark the selected block(s) to BAD, please confirm!", "WARNING") == DialogResult.Cancel) {
                return;
            }

            if (!mDownloadInterface.Download_OpenSerialPort()) {
                return;
            }

            if (!mDownloadInterface.Download_IsUsb()) {
                mDownloadInterface.Download_CloseSerialPort();
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND operations via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                return;
            }

            backgroundWorker_Mark.RunWorkerAsync(true);
        }

        /// <summary>
        /// Worker argument false means mark good. Unlike the bad path, a failed port open here is
        /// reported to the user.
        /// </summary>
        private void button_MarkGood_Click(object sender, EventArgs e)
        {
            if (!CheckSelectedBlocks()) {
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "No blocks selected, ignored!");
                return;
            }

            if (ConfirmDialog.Show(this, "You are going to mark the selected block(s) to GOOD, the selected blocks will be erased, please confirm!", "WARNING") == DialogResult.Cancel)
            {
                return;
            }

            if (!mDownloadInterface.Download_OpenSerialPort()) {
                AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Serial port unexpectedly closed!");
                return;
            }

            if (!mDownloadInterface.Download_IsUsb()) {
                mDownloadInterface.Download_CloseSerialPort();
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND operations via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                return;
            }

            backgroundWorker_Mark.RunWorkerAsync(false);
        }

        /// <summary>
        /// Walks every grid row, hidden ones included, and acts only on ticked rows whose stored
        /// status allows the change.
        /// </summary>
        private void backgroundWorker_Mark_DoWork(object sender, DoWorkEventArgs e)
        {
            int errorCode = 0;
            int lastErrorCode = 0;
            bool bMarkBad = (bool)e.Argument;

            try {
                if (backgroundWorker_Mark.CancellationPending) {
                    e.Result = ErrorAbort;
                    return;
                }

                errorCode = mDownloadInterface.Download_UsbPrepare(backgroundWorker_Mark);
                if (errorCode != ErrorOk) {
                    e.Result = errorCode;
                    return;
                }

                if (backgroundWorker_Mark.CancellationPending) {
                    e.Result = ErrorAbort;
                    return;
                }

                foreach (DataGridViewRow row in dataGridView.Rows) {
                    if (backgroundWorker_Mark.CancellationPending) {
                        e.Result = ErrorAbort;
                        return;
                    }

                    // Skips rows whose checkbox is not ticked.
                    if (!(bool)(row.Cells[0] as DataGridViewCheckBoxCell).FormattedValue) {
                        continue;
                    }
                    UDeviceInfo deviceInfo = mDownloadInterface.Download_UsbGetDeviceInfo();
                    // Multiplies before dividing. For example, block 5 with a 131072-byte block
                    // and a 2048-byte page gives 655360 / 2048 = 320.
                    uint pageAddr = (uint)row.Tag * deviceInfo.FlashBlockSize / deviceInfo.FlashPageSize;
                    int blkStatus = (int)row.Cells[1].Tag;
                    // Marking bad skips blocks already tagged bad. Marking good acts only on
                    // blocks tagged bad, so weak and OK rows are skipped.
                    if (bMarkBad) {
                        if (blkStatus == UErrno.DEV_NAND_BAD_BLOCK) {
                            continue;
                        }
                    }
                    else {
                        if (blkStatus != UErrno.DEV_NAND_BAD_BLOCK) {
                            continue;
                        }
                    }

                    if (backgroundWorker_Mark.CancellationPending) {
                        e.Result = ErrorAbort;
                        return;
                    }
                    // A failure does not stop the loop. Each failure is reported, the loop goes
                    // on, and the final result is the last failing code, or 0 if none failed.
                    errorCode = mDownloadInterface.Download_UsbMarkBadBlock(pageAddr, bMarkBad);
                    if (errorCode != ErrorOk) {
                        lastErrorCode = errorCode;
                        AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Fail to mark block {0} {1}: {2}!", pageAddr, bMarkBad ? "bad" : "good", UErrno.GetErrorText(errorCode));
                    }
                    else {
                        // The colour changes only after the device accepts the mark.
                        BeginInvoke(new UpdateBlockStatusDelegate(UpdateBlockStatus), new Object[] { row, bMarkBad });
                    }
                }

                e.Result = lastErrorCode;
            } catch (System.Exception ex) {
                Console.WriteLine("Fail to mark block {0}: {1}!", bMarkBad ? "bad" : "good", ex.Message);
                e.Result = ErrorInternal;
            }
        }

        /// <summary>
        /// Closes the port before reporting. Any exception here, including from the result cast, is
        /// only written to the console.
        /// </summary>
        private void backgroundWorker_Mark_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try {
                int errorCode = (int)(e.Result);
                mDownloadInterface.Download_CloseSerialPort();

                if (errorCode == ErrorOk) {
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Info, "Mark block done.");
                    mDownloadInterface.Download_UpdateLog("Mark block done.\n");
                }
                else if (errorCode == ErrorAbort) {
                    mDownloadInterface.Download_UpdateLog("WARN: Mark block aborted!\n");
                }
                else {
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Mark block failed: {0}!", UErrno.GetErrorText(errorCode));
                    mDownloadInterface.Download_UpdateLog("Error: Mark block failed!\n");
                }
            } catch (System.Exception ex) {
                Console.WriteLine("Mark block completed callback exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Hides only rows whose stored status is OK, so bad, weak and other nonzero statuses stay
        /// visible. Unchecking the box shows every row.
        /// </summary>
        private void checkBox_ShowBadAndWeakBlocksOnly_CheckedChanged(object sender, EventArgs e)
        {
            bool bChecked = checkBox_ShowBadAndWeakBlocksOnly.Checked;
            dataGridView.SuspendLayout();
            foreach (DataGridViewRow row in dataGridView.Rows) {
                int blkStatus = (int)(row.Cells[1].Tag);
                if (bChecked && (blkStatus == UErrno.OK)) {
                    row.Visible = false;
                }
                else {
                    row.Visible = true;
                }
            }
            dataGridView.ResumeLayout();
        }

        /// <summary>
        /// CancelAsync only sets a flag. Each worker sees it at its next CancellationPending check,
        /// so a device call already in progress runs to its end. The port is closed here without
        /// waiting for the workers.
        /// </summary>
        private void NandBbmForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try {
                if (backgroundWorker_Scan.IsBusy) {
                    backgroundWorker_Scan.CancelAsync();
                }

                if (backgroundWorker_Mark.IsBusy) {
                    backgroundWorker_Mark.CancelAsync();
                }

                mDownloadInterface.Download_CloseSerialPort();
            } catch (System.Exception ex) {
                Console.Write("BBM closing exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Signatures used with BeginInvoke. Each object[] passed with one must match its
        /// parameters in count and type.
        /// </summary>
        private delegate void UpdateScanProgressDelegate(int progress);
        private delegate void UpdateFlashInfoDelegate(UDeviceInfo deviceInfo);
        private delegate void UpdateFlashBlockInfoDelegate(uint block, byte status);
        private delegate void UpdateFlashDetailedBlockInfoDelegate(uint block, byte blockStatus, ulong[] pageStatus);
        private delegate void ScanDoneDelegate(NandBbmResult nandBbmResult);
        private delegate void UpdateBlockStatusDelegate(DataGridViewRow row, bool bad);

        /// <summary>
        /// Result of one scan. The counts cover only the blocks checked before the scan ended, and
        /// they are zero for aborts before the block loop.
        /// </summary>
        private class NandBbmResult
        {
            public int ErrorCode { get; private set; }
            public uint BadBlockCnt { get; private set; }
            public uint WeakBlockCnt { get; private set; }
            public NandBbmResult(int errorCode, uint badBlockCnt, uint weakBlockCnt)
            {
                ErrorCode = errorCode;
                BadBlockCnt = badBlockCnt;
                WeakBlockCnt = weakBlockCnt;
            }
        }
    }
}
