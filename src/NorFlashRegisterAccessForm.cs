/*
 * Gives a dialog that reads one NOR flash status-register byte from a connected device, or writes
 * one or two, over either USB or the Xm link, as reported by DownloadInterface. The Read and Write
 * buttons open the serial port and start one shared BackgroundWorker, passing true for read or
 * false for write. DoWork disables both buttons and checks the port, then runs the prepare steps
 * and checks for cancellation between them. It then calls the matching USB or Xm helper, which
 * turns combo-box indices into command bytes and hex text into data bytes. RunWorkerCompleted
 * closes the port, re-enables the buttons and logs any abort or error code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageTool
{
    public class NorFlashRegisterAccessForm : Form
    {
        /// <summary>
        /// Set by the constructor; every device command, log line and serial-port open or close on
        /// this form goes through it.
        /// </summary>
        private DownloadInterface mDownloadInterface;
        private System.ComponentModel.IContainer components;
        private Label label94;
        private Label label93;
        private Label label39;
        private GroupBox groupBox_NorRxStatus;
        private ComboBox comboBox_RxStsRegLen;
        private ComboBox comboBox_RxStsRegCmd;
        private Label label1;
        private Label label2;
        private Button button_RxStatus;
        private Label label3;
        private GroupBox groupBox_NorTxStatus;
        private TextBox textBox_TxStsRegVal3;
        private Label label103;
        private TextBox textBox_TxStsRegVal2;
        private Label label102;
        private ComboBox comboBox_TxStsRegLen;
        private TextBox textBox_TxStsRegVal1;
        private ComboBox comboBox_TxStsRegCmd;
        private Label label4;
        private Label label5;
        private Button button_TxStatus;
        private Label label6;
        private Label label_RxStsRegVal;
        /// <summary>
        /// One worker serves both buttons: its argument picks read (true) or write (false), and
        /// InitializeComponent enables cancellation support on it.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker_OpStatusReg;

        public NorFlashRegisterAccessForm(DownloadInterface downloadInterface)
        {
            this.InitializeComponent();
            this.mDownloadInterface = downloadInterface;
        }

        /// <summary>
        /// Runs on the worker thread. Combo index 0, 1 and 2 map to 0x05, 0x35 and 0x15, and any
        /// other index, such as -1 with nothing selected, falls back to 0x05. The length is fixed
        /// at 1 whatever comboBox_RxStsRegLen shows. A non-zero result raises a timeout warning and
        /// is returned unchanged to DoWork.
        /// </summary>
        private int XmNorRxStatus()
        {
            byte RxStsVal = 0;
            byte CmdVal;
            byte RxStsRegLen = 1;

            switch (this.comboBox_RxStsRegCmd.SelectedIndex)
            {
                case 0:
                    CmdVal = 0x05;
                    break;
                case 1:
                    CmdVal = 0x35;
                    break;
                case 2:
                    CmdVal = 0x15;
                    break;
                default:
                    CmdVal = 0x05;
                    break;
            }

            int ret = this.mDownloadInterface.Download_XmReadNorStatusRegister(ref RxStsVal, CmdVal, RxStsRegLen);

            if (ret == 0)
            {
                this.mDownloadInterface.Download_UpdateLog("Read NOR flash register done.\n");
                // The label belongs to the UI thread, so the update is marshalled with Invoke; a
                // read of 10 shows as "0x0A".
                this.Invoke(new Action(() => label_RxStsRegVal.Text = String.Format("0x{0:X2}", RxStsVal)));

                return ret;
            }

            AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "Timeout: Please make sure the client is in UART download mode and retry!");

            return ret;
        }

        /// <summary>
        /// The length index maps 0 to 1 byte and 1 to 2 bytes, falling back to 1. Command 0x01
        /// fills slot 0 from the Register-1 box and, only with 2 bytes, slot 1 from the Register-2
        /// box. Commands 0x31 and 0x11 fill only slot 0, so slot 1 keeps its initial 0 if 2 bytes
        /// are chosen. The default branch sends 0x01 with zeroed data.
        /// </summary>
        private int XmNorTxStatus()
        {
            byte CmdVal;
            byte TxStsRegLen;
            byte[] TxStsRegVal = new byte[2];

            switch (this.comboBox_TxStsRegLen.SelectedIndex)
            {
                case 0:
                    TxStsRegLen = 1;
                    break;
                case 1:
                    TxStsRegLen = 2;
                    break;
                default:
                    TxStsRegLen = 1;
                    break;
            }

            switch (this.comboBox_TxStsRegCmd.SelectedIndex)
            {
                case 0:
                    CmdVal = 0x01;
                    // Convert.ToByte with base 16 accepts an optional 0x prefix, so "0x3C" gives
                    // 60. Bad text throws FormatException and values over 0xFF throw
                    // OverflowException; DoWork's catch logs either one and reports DEV_UNKNOWN.
                    TxStsRegVal[0] = Convert.ToByte(textBox_TxStsRegVal1.Text, 16);

                    if (TxStsRegLen == 2)
                    {
                        TxStsRegVal[1] = Convert.ToByte(textBox_TxStsRegVal2.Text, 16);
                    }
                    break;
                case 1:
                    CmdVal = 0x31;
                    TxStsRegVal[0] = Convert.ToByte(textBox_TxStsRegVal2.Text, 16);
                    break;
                case 2:
                    CmdVal = 0x11;
                    TxStsRegVal[0] = Convert.ToByte(textBox_TxStsRegVal3.Text, 16);
                    break;
                default:
                    CmdVal = 0x01;
                    break;
            }

            int ret = this.mDownloadInterface.Download_XmWriteNorStatusRegister(CmdVal, TxStsRegLen, TxStsRegVal);

            if (ret == 0)
            {
                this.mDownloadInterface.Download_UpdateLog("Write NOR flash register done.\n");

                return ret;
            }

            AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "Timeout: Please make sure the client is in UART download mode and retry!");

            return ret;
        }

        /// <summary>
        /// Uses the same command mapping and fixed length as the Xm read. The driver fills a
        /// two-byte buffer passed by ref, and only element 0 is shown. Failures report UErrno's
        /// text for the code instead of a timeout message.
        /// </summary>
        private int UsbNorRxStatus()
        {
            int ret;
            byte CmdVal;
            byte RxStsRegLen = 1;
            byte[] RxStsRegVal = new byte[2];

            switch (this.comboBox_RxStsRegCmd.SelectedIndex)
            {
                case 0:
                    CmdVal = 0x05;
                    break;
                case 1:
                    CmdVal = 0x35;
                    break;
                case 2:
                    CmdVal = 0x15;
                    break;
                default:
                    CmdVal = 0x05;
                    break;
            }

            ret = this.mDownloadInterface.Download_UsbReadNorStatusRegister(ref RxStsRegVal, CmdVal, RxStsRegLen);

            if (ret != 0)
            {
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "Fail to read NOR flash register: {0}, please make sure the client is in USB download mode and retry!",
                    UErrno.GetErrorText(ret));
            }
            else
            {
                this.mDownloadInterface.Download_UpdateLog("Read NOR flash register done.\n");
                this.Invoke(new Action(() => label_RxStsRegVal.Text = String.Format("0x{0:X2}", RxStsRegVal[0])));
            }

            return ret;
        }

        /// <summary>
        /// Parses length, command and data exactly as XmNorTxStatus does; only the transport call
        /// and the failure text, which includes UErrno's description, differ.
        /// </summary>
        private int UsbNorTxStatus()
        {
            int ret;
            byte CmdVal;
            byte TxStsRegLen;
            byte[] TxStsRegVal = new byte[2];

            switch (this.comboBox_TxStsRegLen.SelectedIndex)
            {
                case 0:
                    TxStsRegLen = 1;
                    break;
                case 1:
                    TxStsRegLen = 2;
                    break;
                default:
                    TxStsRegLen = 1;
                    break;
            }

            switch (this.comboBox_TxStsRegCmd.SelectedIndex)
            {
                case 0:
                    CmdVal = 0x01;
                    TxStsRegVal[0] = Convert.ToByte(textBox_TxStsRegVal1.Text, 16);
                    if (TxStsRegLen == 2)
                    {
                        TxStsRegVal[1] = Convert.ToByte(textBox_TxStsRegVal2.Text, 16);
                    }
                    break;
                case 1:
                    CmdVal = 0x31;
                    TxStsRegVal[0] = Convert.ToByte(textBox_TxStsRegVal2.Text, 16);
                    break;
                case 2:
                    CmdVal = 0x11;
                    TxStsRegVal[0] = Convert.ToByte(textBox_TxStsRegVal3.Text, 16);
                    break;
                default:
                    CmdVal = 0x01;
                    break;
            }

            ret = this.mDownloadInterface.Download_UsbWriteNorStatusRegister(CmdVal, TxStsRegLen, TxStsRegVal);

            if (ret != 0)
            {
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "Fail to write NOR flash register: {0}, please make sure the client is in USB download mode and retry!",
                    UErrno.GetErrorText(ret));
            }
            else
            {
                this.mDownloadInterface.Download_UpdateLog("Write NOR flash register done.\n");
            }

            return ret;
        }

        /// <summary>
        /// Safe to call from either thread: on the worker thread it re-invokes itself on the UI
        /// thread, so both buttons always change together there.
        /// </summary>
        private void UpdateNorButtonStatus(bool status)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(this.UpdateNorButtonStatus), status);
                return;
            }
            button_RxStatus.Enabled = status;
            button_TxStatus.Enabled = status;
        }

        /// <summary>
        /// Setting the two Tx combos fires the shared SelectedIndexChanged handler, leaving only
        /// the Register-1 box enabled for the initial command 0x01 with 1 byte.
        /// </summary>
        private void Form_NorFlashRegisterAccess_Load(object sender, EventArgs e)
        {
            this.comboBox_RxStsRegCmd.SelectedIndex = 0;
            this.comboBox_RxStsRegLen.SelectedIndex = 0;

            this.comboBox_TxStsRegCmd.SelectedIndex = 0;
            this.comboBox_TxStsRegLen.SelectedIndex = 0;
        }

        private void button_RxStatus_Click(object sender, EventArgs e)
        {
            // If the port cannot be opened, no worker starts; otherwise RunWorkerCompleted is what
            // closes it.
            if (this.mDownloadInterface.Download_OpenSerialPort() == false)
            {
                return;
            }

            this.backgroundWorker_OpStatusReg.RunWorkerAsync(true);
        }

        private void button_TxStatus_Click(object sender, EventArgs e)
        {
            if (this.mDownloadInterface.Download_OpenSerialPort() == false)
            {
                return;
            }

            this.backgroundWorker_OpStatusReg.RunWorkerAsync(false);
        }

        /// <summary>
        /// Cancellation is polled only between steps, apart from the worker being handed to the
        /// prepare call. The cancel code differs by path: UErrno.SYS_CANCEL for USB and -100 for
        /// Xm, and RunWorkerCompleted matches each against the link type.
        /// </summary>
        private void backgroundWorker_OpStatusReg_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int ret;

            bool is_read = (bool)e.Argument;

            // Buttons stay disabled until RunWorkerCompleted, on every exit path including early
            // returns and exceptions.
            this.UpdateNorButtonStatus(false);

            try
            {
                if (this.mDownloadInterface.Download_IsSerialPortOpen() == false)
                {
                    // -1 marks a port that closed between the click and this check; it is logged
                    // later as a plain error code.
                    e.Result = -1;
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Serial port unexpectedly closed!");
                    return;
                }

                if (this.mDownloadInterface.Download_IsUsb())
                {
                    if (this.backgroundWorker_OpStatusReg.CancellationPending)
                    {
                        e.Result = UErrno.SYS_CANCEL;
                        return;
                    }

                    // Any non-zero prepare code is passed straight through as the result, and no
                    // register command is sent.
                    ret = this.mDownloadInterface.Download_UsbPrepare(this.backgroundWorker_OpStatusReg);
                    if (ret != 0)
                    {
                        e.Result = ret;
                        return;
                    }

                    if (this.backgroundWorker_OpStatusReg.CancellationPending)
                    {
                        e.Result = UErrno.SYS_CANCEL;
                        return;
                    }

                    // Register commands are sent only when the device reports NOR boot media;
                    // otherwise SYS_PARAM is returned with a warning.
                    if (this.mDownloadInterface.Download_UsbGetDeviceInfo().BootMediaType != PrivevioFlashType.NOR)
                    {
                        e.Result = UErrno.SYS_PARAM;
                        AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "Flash type not match, it is actually NAND flash on device!");
                        return;
                    }

                    if (this.backgroundWorker_OpStatusReg.CancellationPending)
                    {
                        e.Result = UErrno.SYS_CANCEL;
                        return;
                    }

                    if (is_read)
                        ret = this.UsbNorRxStatus();
                    else
                        ret = this.UsbNorTxStatus();

                    e.Result = ret;
                }
                else
                {
                    if (this.backgroundWorker_OpStatusReg.CancellationPending)
                    {
                        // The Xm path signals cancellation with -100 rather than
                        // UErrno.SYS_CANCEL.
                        e.Result = -100;
                        return;
                    }

                    ret = this.mDownloadInterface.Download_XmPrepare(this.backgroundWorker_OpStatusReg);

                    if (ret != 0)
                    {
                        e.Result = ret;
                        return;
                    }

                    if (this.backgroundWorker_OpStatusReg.CancellationPending)
                    {
                        e.Result = -100;
                        return;
                    }

                    if (is_read)
                        ret = this.XmNorRxStatus();
                    else
                        ret = this.XmNorTxStatus();

                    e.Result = ret;
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps e.Error null for helper exceptions such as hex-parse
                // failures; the direction is named from the worker argument.
                this.mDownloadInterface.Download_UpdateLog(String.Format("{0} NOR flash register exception: {1}\n",
                    is_read ? "Read" : "Write", ex.Message));
                e.Result = UErrno.DEV_UNKNOWN;
            }
        }

        private void backgroundWorker_OpStatusReg_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // e.Error is set only if an exception escaped DoWork, and reading e.Result in that
            // case would throw, so DEV_UNKNOWN is used instead.
            int ret = (e.Error == null) ? (int)e.Result : UErrno.DEV_UNKNOWN;

            // The port is closed on every outcome, matching the open done in each button handler.
            this.mDownloadInterface.Download_CloseSerialPort();
            this.UpdateNorButtonStatus(true);

            // Download_IsUsb is queried again here, so each cancel code counts as an abort only
            // for the link type that produces it; an abort is logged as a warning, not an error.
            if ((ret == UErrno.SYS_CANCEL && this.mDownloadInterface.Download_IsUsb())
                || (ret == -100 && (this.mDownloadInterface.Download_IsUsb() == false)))
            {
                this.mDownloadInterface.Download_UpdateLog("WARN: NOR flash register access aborted!\n");
                return;
            }

            // Any other non-zero code is logged as a number, e.g. the closed-port case gives
            // "failed: -1!". Helper failures have usually raised an alarm already.
            if (ret != 0)
            {
                this.mDownloadInterface.Download_UpdateLog(String.Format("Error: NOR flash register access failed: {0}!\n", ret));
            }
        }

        private void comboBox_RxStsRegLen_DropDownClosed(object sender, EventArgs e)
        {
            // Clears the last reading so it is never shown against a newly chosen command or
            // length.
            label_RxStsRegVal.Text = "";
        }

        private void comboBox_RxStsRegCmd_DropDownClosed(object sender, EventArgs e)
        {
            label_RxStsRegVal.Text = "";
        }

        /// <summary>
        /// Shared by both Tx combos through InitializeComponent. With command 0x01, Register-1 is
        /// enabled and Register-2 is enabled only for 2 bytes. With no length selected, neither
        /// inner branch runs and the boxes keep their state. Other commands enable only the box of
        /// their own register.
        /// </summary>
        private void comboBox_TxStsRegLen_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.comboBox_TxStsRegCmd.SelectedIndex == 0)
            {
                if (this.comboBox_TxStsRegLen.SelectedIndex == 0)
                {
                    this.textBox_TxStsRegVal1.Enabled = true;
                    this.textBox_TxStsRegVal2.Enabled = false;
                    this.textBox_TxStsRegVal3.Enabled = false;
                }
                if (this.comboBox_TxStsRegLen.SelectedIndex == 1)
                {
                    this.textBox_TxStsRegVal1.Enabled = true;
                    this.textBox_TxStsRegVal2.Enabled = true;
                    this.textBox_TxStsRegVal3.Enabled = false;
                }
            }
            else
            {
                this.textBox_TxStsRegVal1.Enabled = false;
                this.textBox_TxStsRegVal2.Enabled = this.comboBox_TxStsRegCmd.SelectedIndex == 1;
                this.textBox_TxStsRegVal3.Enabled = this.comboBox_TxStsRegCmd.SelectedIndex == 2;
            }
        }

        private void NorFlashRegisterAccessForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only sets a flag and does not wait; the worker stops at its next check,
            // and RunWorkerCompleted still closes the port.
            if (this.backgroundWorker_OpStatusReg.IsBusy)
            {
                this.backgroundWorker_OpStatusReg.CancelAsync();
            }
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so here it stays null and the controls
            // are released by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label94 = new System.Windows.Forms.Label();
            this.label93 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.groupBox_NorRxStatus = new System.Windows.Forms.GroupBox();
            this.label_RxStsRegVal = new System.Windows.Forms.Label();
            this.comboBox_RxStsRegLen = new System.Windows.Forms.ComboBox();
            this.comboBox_RxStsRegCmd = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button_RxStatus = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox_NorTxStatus = new System.Windows.Forms.GroupBox();
            this.textBox_TxStsRegVal3 = new System.Windows.Forms.TextBox();
            this.label103 = new System.Windows.Forms.Label();
            this.textBox_TxStsRegVal2 = new System.Windows.Forms.TextBox();
            this.label102 = new System.Windows.Forms.Label();
            this.comboBox_TxStsRegLen = new System.Windows.Forms.ComboBox();
            this.textBox_TxStsRegVal1 = new System.Windows.Forms.TextBox();
            this.comboBox_TxStsRegCmd = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.button_TxStatus = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.backgroundWorker_OpStatusReg = new System.ComponentModel.BackgroundWorker();
            this.groupBox_NorRxStatus.SuspendLayout();
            this.groupBox_NorTxStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // label94
            // 
            this.label94.AutoSize = true;
            this.label94.Font = new System.Drawing.Font("Verdana", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label94.ForeColor = System.Drawing.Color.Red;
            this.label94.Location = new System.Drawing.Point(23, 58);
            this.label94.Name = "label94";
            this.label94.Size = new System.Drawing.Size(513, 17);
            this.label94.TabIndex = 71;
            this.label94.Text = "to the Flash used! Otherwise it may cause irreversible damage to Flash!";
            // 
            // label93
            // 
            this.label93.AutoSize = true;
            this.label93.Font = new System.Drawing.Font("Verdana", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label93.ForeColor = System.Drawing.Color.Red;
            this.label93.Location = new System.Drawing.Point(23, 38);
            this.label93.Name = "label93";
            this.label93.Size = new System.Drawing.Size(514, 17);
            this.label93.TabIndex = 70;
            this.label93.Text = "Any operations on this page should refer to DATASHEET corresponding";
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Font = new System.Drawing.Font("Consolas", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label39.ForeColor = System.Drawing.Color.Red;
            this.label39.Location = new System.Drawing.Point(22, 9);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(150, 22);
            this.label39.TabIndex = 69;
            this.label39.Text = "BE CAUTIOUS!!!";
            // 
            // groupBox_NorRxStatus
            // 
            this.groupBox_NorRxStatus.Controls.Add(this.label_RxStsRegVal);
            this.groupBox_NorRxStatus.Controls.Add(this.comboBox_RxStsRegLen);
            this.groupBox_NorRxStatus.Controls.Add(this.comboBox_RxStsRegCmd);
            this.groupBox_NorRxStatus.Controls.Add(this.label1);
            this.groupBox_NorRxStatus.Controls.Add(this.label2);
            this.groupBox_NorRxStatus.Controls.Add(this.button_RxStatus);
            this.groupBox_NorRxStatus.Controls.Add(this.label3);
            this.groupBox_NorRxStatus.Location = new System.Drawing.Point(26, 85);
            this.groupBox_NorRxStatus.Name = "groupBox_NorRxStatus";
            this.groupBox_NorRxStatus.Size = new System.Drawing.Size(510, 119);
            this.groupBox_NorRxStatus.TabIndex = 75;
            this.groupBox_NorRxStatus.TabStop = false;
            this.groupBox_NorRxStatus.Text = "Read NOR Register";
            // 
            // label_RxStsRegVal
            // 
            this.label_RxStsRegVal.BackColor = System.Drawing.SystemColors.Window;
            this.label_RxStsRegVal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_RxStsRegVal.Location = new System.Drawing.Point(154, 85);
            this.label_RxStsRegVal.Name = "label_RxStsRegVal";
            this.label_RxStsRegVal.Size = new System.Drawing.Size(82, 21);
            this.label_RxStsRegVal.TabIndex = 62;
            this.label_RxStsRegVal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBox_RxStsRegLen
            // 
            this.comboBox_RxStsRegLen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_RxStsRegLen.FormattingEnabled = true;
            this.comboBox_RxStsRegLen.Items.AddRange(new object[] {
            "1 Byte"});
            this.comboBox_RxStsRegLen.Location = new System.Drawing.Point(154, 55);
            this.comboBox_RxStsRegLen.Name = "comboBox_RxStsRegLen";
            this.comboBox_RxStsRegLen.Size = new System.Drawing.Size(82, 20);
            this.comboBox_RxStsRegLen.TabIndex = 60;
            this.comboBox_RxStsRegLen.DropDownClosed += new System.EventHandler(this.comboBox_RxStsRegLen_DropDownClosed);
            // 
            // comboBox_RxStsRegCmd
            // 
            this.comboBox_RxStsRegCmd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_RxStsRegCmd.FormattingEnabled = true;
            this.comboBox_RxStsRegCmd.Items.AddRange(new object[] {
            "0x05 (Read Status Register-1)",
            "0x35 (Read Status Register-2)",
            "0x15 (Read Status Register-3)"});
            this.comboBox_RxStsRegCmd.Location = new System.Drawing.Point(154, 23);
            this.comboBox_RxStsRegCmd.Name = "comboBox_RxStsRegCmd";
            this.comboBox_RxStsRegCmd.Size = new System.Drawing.Size(329, 20);
            this.comboBox_RxStsRegCmd.TabIndex = 59;
            this.comboBox_RxStsRegCmd.DropDownClosed += new System.EventHandler(this.comboBox_RxStsRegCmd_DropDownClosed);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(53, 87);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 12);
            this.label1.TabIndex = 57;
            this.label1.Text = "Register Value:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(71, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 12);
            this.label2.TabIndex = 55;
            this.label2.Text = "Read Length:";
            // 
            // button_RxStatus
            // 
            this.button_RxStatus.Location = new System.Drawing.Point(399, 82);
            this.button_RxStatus.Name = "button_RxStatus";
            this.button_RxStatus.Size = new System.Drawing.Size(85, 23);
            this.button_RxStatus.TabIndex = 53;
            this.button_RxStatus.Text = "Read";
            this.button_RxStatus.UseVisualStyleBackColor = true;
            this.button_RxStatus.Click += new System.EventHandler(this.button_RxStatus_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(65, 26);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 12);
            this.label3.TabIndex = 53;
            this.label3.Text = "Read Command:";
            // 
            // groupBox_NorTxStatus
            // 
            this.groupBox_NorTxStatus.Controls.Add(this.textBox_TxStsRegVal3);
            this.groupBox_NorTxStatus.Controls.Add(this.label103);
            this.groupBox_NorTxStatus.Controls.Add(this.textBox_TxStsRegVal2);
            this.groupBox_NorTxStatus.Controls.Add(this.label102);
            this.groupBox_NorTxStatus.Controls.Add(this.comboBox_TxStsRegLen);
            this.groupBox_NorTxStatus.Controls.Add(this.textBox_TxStsRegVal1);
            this.groupBox_NorTxStatus.Controls.Add(this.comboBox_TxStsRegCmd);
            this.groupBox_NorTxStatus.Controls.Add(this.label4);
            this.groupBox_NorTxStatus.Controls.Add(this.label5);
            this.groupBox_NorTxStatus.Controls.Add(this.button_TxStatus);
            this.groupBox_NorTxStatus.Controls.Add(this.label6);
            this.groupBox_NorTxStatus.Location = new System.Drawing.Point(25, 210);
            this.groupBox_NorTxStatus.Name = "groupBox_NorTxStatus";
            this.groupBox_NorTxStatus.Size = new System.Drawing.Size(511, 169);
            this.groupBox_NorTxStatus.TabIndex = 76;
            this.groupBox_NorTxStatus.TabStop = false;
            this.groupBox_NorTxStatus.Text = "Write NOR Register";
            // 
            // textBox_TxStsRegVal3
            // 
            this.textBox_TxStsRegVal3.Location = new System.Drawing.Point(155, 133);
            this.textBox_TxStsRegVal3.MaxLength = 4;
            this.textBox_TxStsRegVal3.Name = "textBox_TxStsRegVal3";
            this.textBox_TxStsRegVal3.Size = new System.Drawing.Size(82, 21);
            this.textBox_TxStsRegVal3.TabIndex = 64;
            this.textBox_TxStsRegVal3.Text = "0x00";
            // 
            // label103
            // 
            this.label103.AutoSize = true;
            this.label103.Location = new System.Drawing.Point(42, 138);
            this.label103.Name = "label103";
            this.label103.Size = new System.Drawing.Size(107, 12);
            this.label103.TabIndex = 63;
            this.label103.Text = "Register-3 Value:";
            // 
            // textBox_TxStsRegVal2
            // 
            this.textBox_TxStsRegVal2.Location = new System.Drawing.Point(155, 106);
            this.textBox_TxStsRegVal2.MaxLength = 4;
            this.textBox_TxStsRegVal2.Name = "textBox_TxStsRegVal2";
            this.textBox_TxStsRegVal2.Size = new System.Drawing.Size(82, 21);
            this.textBox_TxStsRegVal2.TabIndex = 62;
            this.textBox_TxStsRegVal2.Text = "0x00";
            // 
            // label102
            // 
            this.label102.AutoSize = true;
            this.label102.Location = new System.Drawing.Point(43, 111);
            this.label102.Name = "label102";
            this.label102.Size = new System.Drawing.Size(107, 12);
            this.label102.TabIndex = 61;
            this.label102.Text = "Register-2 Value:";
            // 
            // comboBox_TxStsRegLen
            // 
            this.comboBox_TxStsRegLen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_TxStsRegLen.FormattingEnabled = true;
            this.comboBox_TxStsRegLen.Items.AddRange(new object[] {
            "1 Byte",
            "2 Bytes"});
            this.comboBox_TxStsRegLen.Location = new System.Drawing.Point(155, 51);
            this.comboBox_TxStsRegLen.Name = "comboBox_TxStsRegLen";
            this.comboBox_TxStsRegLen.Size = new System.Drawing.Size(82, 20);
            this.comboBox_TxStsRegLen.TabIndex = 60;
            this.comboBox_TxStsRegLen.SelectedIndexChanged += new System.EventHandler(this.comboBox_TxStsRegLen_SelectedIndexChanged);
            // 
            // textBox_TxStsRegVal1
            // 
            this.textBox_TxStsRegVal1.Location = new System.Drawing.Point(155, 79);
            this.textBox_TxStsRegVal1.MaxLength = 4;
            this.textBox_TxStsRegVal1.Name = "textBox_TxStsRegVal1";
            this.textBox_TxStsRegVal1.Size = new System.Drawing.Size(82, 21);
            this.textBox_TxStsRegVal1.TabIndex = 58;
            this.textBox_TxStsRegVal1.Text = "0x00";
            // 
            // comboBox_TxStsRegCmd
            // 
            this.comboBox_TxStsRegCmd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_TxStsRegCmd.FormattingEnabled = true;
            this.comboBox_TxStsRegCmd.Items.AddRange(new object[] {
            "0x01 (Write Status Register-1/2)",
            "0x31 (Write Status Register-2)",
            "0x11 (Write Status Register-3)"});
            this.comboBox_TxStsRegCmd.Location = new System.Drawing.Point(155, 20);
            this.comboBox_TxStsRegCmd.Name = "comboBox_TxStsRegCmd";
            this.comboBox_TxStsRegCmd.Size = new System.Drawing.Size(330, 20);
            this.comboBox_TxStsRegCmd.TabIndex = 59;
            this.comboBox_TxStsRegCmd.SelectedIndexChanged += new System.EventHandler(this.comboBox_TxStsRegLen_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(43, 84);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(107, 12);
            this.label4.TabIndex = 57;
            this.label4.Text = "Register-1 Value:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(67, 54);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 12);
            this.label5.TabIndex = 55;
            this.label5.Text = "Write Length:";
            // 
            // button_TxStatus
            // 
            this.button_TxStatus.Location = new System.Drawing.Point(400, 131);
            this.button_TxStatus.Name = "button_TxStatus";
            this.button_TxStatus.Size = new System.Drawing.Size(85, 23);
            this.button_TxStatus.TabIndex = 53;
            this.button_TxStatus.Text = "Write";
            this.button_TxStatus.UseVisualStyleBackColor = true;
            this.button_TxStatus.Click += new System.EventHandler(this.button_TxStatus_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(60, 23);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(89, 12);
            this.label6.TabIndex = 53;
            this.label6.Text = "Write Command:";
            // 
            // backgroundWorker_OpStatusReg
            // 
            this.backgroundWorker_OpStatusReg.WorkerSupportsCancellation = true;
            this.backgroundWorker_OpStatusReg.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_OpStatusReg_DoWork);
            this.backgroundWorker_OpStatusReg.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_OpStatusReg_RunWorkerCompleted);
            // 
            // NorFlashRegisterAccessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(562, 395);
            this.Controls.Add(this.groupBox_NorTxStatus);
            this.Controls.Add(this.groupBox_NorRxStatus);
            this.Controls.Add(this.label94);
            this.Controls.Add(this.label93);
            this.Controls.Add(this.label39);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NorFlashRegisterAccessForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NOR Flash Register Access";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NorFlashRegisterAccessForm_FormClosing);
            this.Load += new System.EventHandler(this.Form_NorFlashRegisterAccess_Load);
            this.groupBox_NorRxStatus.ResumeLayout(false);
            this.groupBox_NorRxStatus.PerformLayout();
            this.groupBox_NorTxStatus.ResumeLayout(false);
            this.groupBox_NorTxStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
