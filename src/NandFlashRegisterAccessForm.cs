/*
 * Reads or writes a single NAND flash register over a USB connection through the shared download
 * interface. Both button handlers open the port, turn away non-USB links, and then start the same
 * background worker: true means read and false means write. The worker disables the buttons,
 * checks the port, prepares the USB link and confirms the boot media is NAND, checking for
 * cancellation between these steps. It then calls the read or write helper, which turns the combo
 * box choices into command and address bytes. The completion handler closes the port, re-enables
 * the buttons and logs the result code; closing the form only requests cancellation.
 */
using System;
using System.Windows.Forms;

///<summary>
///Windows form to access NAND flash register using advanced NAND commands
///This page should only be used to read NAND status
///Any write operation is dangerous unless you know what you are doing
///Refer to DATASHEET if you don`t know what you want to do
///</summary>

namespace ImageTool
{
    public partial class NandFlashRegisterAccessForm : Form
    {
        /// <summary>
        /// Connection shared by every handler: the click handlers open its port, and the port is
        /// closed either on UART rejection or in RunWorkerCompleted.
        /// </summary>
        private DownloadInterface mDownloadInterface;

        public NandFlashRegisterAccessForm(DownloadInterface downloadInterface)
        {
            InitializeComponent();
            mDownloadInterface = downloadInterface;
        }

        /* form events */

        private void Form_NandFlashRegisterAccess_Load(object sender, EventArgs e)
        {
            // Starting every combo box at index 0 means each helper begins with a real choice
            // rather than -1, which the helpers' switches would reject as SYS_PARAM.
            comboBox_NandRxStsRegCmd.SelectedIndex = 0;
            comboBox_NandRxStsRegAddr.SelectedIndex = 0;
            comboBox_NandTxStsRegCmd.SelectedIndex = 0;
            comboBox_NandTxStsRegAddr.SelectedIndex = 0;
        }

        /// <summary>
        /// The port must open before the USB check. If it is not USB, the port is closed again here
        /// because the worker, whose completion handler normally closes it, never starts.
        /// </summary>
        private void button_NandRxStatus_Click(object sender, EventArgs e)
        {
            if (!mDownloadInterface.Download_OpenSerialPort())
            {
                return;
            }

            if (!mDownloadInterface.Download_IsUsb())
            {
                mDownloadInterface.Download_CloseSerialPort();
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND operations via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                return;
            }

            // Cleared before the read so a value from an earlier read is not shown if this one
            // fails.
            label_NandRxStsRegVal.Text = "";

            // One worker serves both buttons, and DoWork disables both buttons while it runs.
            backgroundWorker_NandOpStatusReg.RunWorkerAsync(true);
        }

        private void button_NandTxStatus_Click(object sender, EventArgs e)
        {
            if (!mDownloadInterface.Download_OpenSerialPort())
            {
                return;
            }

            if (!mDownloadInterface.Download_IsUsb())
            {
                mDownloadInterface.Download_CloseSerialPort();
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "NAND operations via UART are not supported yet, please check the COM port and make sure the device profile matches the attached device!");
                return;
            }

            // The false argument makes DoWork take the write path.
            backgroundWorker_NandOpStatusReg.RunWorkerAsync(false);
        }
        
        /// <summary>
        /// Runs on the worker thread and always sets e.Result to a UErrno code. Any exception is
        /// caught and mapped to DEV_UNKNOWN, so RunWorkerCompleted normally sees no e.Error. The
        /// button update is marshalled through UpdateNandButtonStatus.
        /// </summary>
        private void backgroundWorker_NandOpStatusReg_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            int ret;
            bool is_read = (bool)e.Argument;

            UpdateNandButtonStatus(false);

            try
            {
                if (!mDownloadInterface.Download_IsSerialPortOpen())
                {
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Serial port unexpectedly closed!");
                    e.Result = UErrno.SYS_HW;
                    return;
                }

                // Cancellation is only requested by FormClosing and is checked only at these
                // points between steps, so a device command already in progress finishes first.
                if (backgroundWorker_NandOpStatusReg.CancellationPending)
                {
                    e.Result = UErrno.SYS_CANCEL;
                    return;
                }

                ret = mDownloadInterface.Download_UsbPrepare(backgroundWorker_NandOpStatusReg);
                if (ret != UErrno.OK)
                {
                    e.Result = ret;
                    return;
                }

                if (backgroundWorker_NandOpStatusReg.CancellationPending)
                {
                    e.Result = UErrno.SYS_CANCEL;
                    return;
                }

                // Device info is queried only after USB preparation has succeeded. A non-NAND boot
                // medium stops the access before any NAND command is sent.
                if (mDownloadInterface.Download_UsbGetDeviceInfo().BootMediaType != PrivevioFlashType.NAND)
                {
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "Flash type not match, it is actually NOR flash on device!");
                    e.Result = UErrno.SYS_PARAM;
                    return;
                }

                if (backgroundWorker_NandOpStatusReg.CancellationPending)
                {
                    e.Result = UErrno.SYS_CANCEL;
                    return;
                }

                // Both helpers raise their own alarms, so only the return code is passed on from
                // here.
                if (is_read)
                {
                    ret = UsbNandRxStatus();
                }
                else
                {
                    ret = UsbNandTxStatus();
                }
                
                e.Result = ret;
            }catch(Exception exception)
            {
                Console.WriteLine("{0} NAND flash register exception: {1}", is_read ? "Read" : "Write", exception.Message);
                e.Result = UErrno.DEV_UNKNOWN;
            }
        }

        /// <summary>
        /// Reading e.Result throws when e.Error is set, so the error case maps straight to
        /// DEV_UNKNOWN. The port is closed on every outcome, matching the open in the click
        /// handler. For example, an unsupported selection ends as SYS_PARAM and logs "failed:"
        /// followed by that code's number.
        /// </summary>
        private void backgroundWorker_NandOpStatusReg_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            int result = (e.Error == null) ? (int)e.Result : UErrno.DEV_UNKNOWN;
            string log;

            mDownloadInterface.Download_CloseSerialPort();

            UpdateNandButtonStatus(true);

            if (result == UErrno.OK)
            {
                log = "NAND flash register access done\n";
            }
            else if (result == UErrno.SYS_CANCEL)
            {
                log = "NAND flash register access aborted\n";
            }
            else
            {
                log = String.Format("NAND flash register access failed: {0}\n", result);
            }
            mDownloadInterface.Download_UpdateLog(log);
        }

        /// <summary>
        /// Changing the address or the command makes any shown value stale, so it is cleared.
        /// </summary>
        private void comboBox_NandRxStsRegAddr_DropDownClosed(object sender, EventArgs e)
        {
            label_NandRxStsRegVal.Text = "";
        }

        private void comboBox_NandRxStsRegCmd_DropDownClosed(object sender, EventArgs e)
        {
            label_NandRxStsRegVal.Text = "";
        }

        /// <summary>
        /// Only requests cancellation and does not wait. The worker stops at its next checkpoint,
        /// and the completion handler still closes the port.
        /// </summary>
        private void NandFlashRegisterAccessForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (backgroundWorker_NandOpStatusReg.IsBusy)
            {
                backgroundWorker_NandOpStatusReg.CancelAsync();
            }
        }

        /* helper functions */

        //read nand status register via USB, register address and command are customizable
        //status register value returned as hex string
        private int UsbNandRxStatus()
        {
            // The default command and address are overwritten on every path that reaches the
            // device. Command index 1 selects the ECC status read, which is allowed only for
            // Macronix and sends 0x7C with address 0x00, ignoring the address combo. Otherwise Get
            // Features is sent with an address chosen by index. Index 3 (0xD0) is accepted only
            // for the three listed manufacturers, and index 4 (0xF0) only for GigaDevice. Any
            // unsupported combination leaves ret as SYS_PARAM, so no device call is made.
            byte cmd = FlashUtils.NAND_CMD_GET_FEATURES;
            byte addr = FlashUtils.NAND_REG_STATUS;
            UDeviceInfo device_info = mDownloadInterface.Download_UsbGetDeviceInfo();
            int ret = UErrno.OK;

            if (comboBox_NandRxStsRegCmd.SelectedIndex == 1)  // READ_INTERNAL_ECC
            {
                if (device_info.FlashMID == FlashUtils.NAND_MFG_MACRONIX)  //Macronix
                {
                    cmd = 0x7C;
                    addr = 0x00;
                }
                else
                {
                    ret = UErrno.SYS_PARAM;
                }
            }
            else //GET_FEATURE
            {
                cmd = FlashUtils.NAND_CMD_GET_FEATURES;
                switch (comboBox_NandRxStsRegAddr.SelectedIndex)
                {
                    case 0:
                        addr = FlashUtils.NAND_REG_PROTECTION;
                        break;
                    case 1:
                        addr = FlashUtils.NAND_REG_FEATURE;
                        break;
                    case 2:
                        addr = FlashUtils.NAND_REG_STATUS;
                        break;
                    case 3:
                        if (device_info.FlashMID == FlashUtils.NAND_MFG_DOSILICON ||
                            device_info.FlashMID == FlashUtils.NAND_MFG_GIGADEVICE ||
                            device_info.FlashMID == FlashUtils.NAND_MFG_MICRON)
                        {
                            addr = 0xD0;  //read by OEM definition
                        }
                        else
                        {
                            ret = UErrno.SYS_PARAM;
                        }
                        break;
                    case 4:
                        if (device_info.FlashMID == FlashUtils.NAND_MFG_GIGADEVICE)
                        {
                            addr = 0xF0;  //read by OEM definition
                        }
                        else
                        {
                            ret = UErrno.SYS_PARAM;
                        }
                        break;
                    default:
                        ret = UErrno.SYS_PARAM;
                        break;
                }
            }

            if (ret == UErrno.OK)
            {
                byte val;
                // The read runs on the worker thread, so the label is set through Invoke. X2 pads
                // to two hex digits, so 5 is shown as 0x05 and 27 as 0x1B.
                ret = mDownloadInterface.Download_UsbReadNandStatusRegister(cmd, addr, out val);
                if (ret == UErrno.OK)
                {
                    Invoke(new Action(() => label_NandRxStsRegVal.Text = String.Format("0x{0:X2}", val)));
                }
                else
                {
                    // The device error code is turned into text for the alarm and also returned
                    // for the completion log.
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Fail to read NAND flash register: {0}!", UErrno.GetErrorText(ret));
                }
            }
            else
            {
                AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Operation NOT supported!");
            }

            return ret;

        }

        //write nand status register via USB, register address and command are customizable
        //status register value convert from hex string
        private int UsbNandTxStatus()
        {
            // The write list has only three entries, so its index 2 is the 0xD0 register, while
            // the same register is index 3 in the read list. The address 0xFF is never sent,
            // because every case that leaves it unchanged also sets SYS_PARAM.
            byte cmd = FlashUtils.NAND_CMD_SET_FEATURES;  //SET_FEATURES
            byte addr = 0xFF;
            UDeviceInfo device_info = mDownloadInterface.Download_UsbGetDeviceInfo();
            int ret = UErrno.OK;

            switch (comboBox_NandTxStsRegAddr.SelectedIndex)
            {
                case 0:
                    addr = FlashUtils.NAND_REG_PROTECTION;
                    break;
                case 1:
                    addr = FlashUtils.NAND_REG_FEATURE;
                    break;
                case 2:
                    if (device_info.FlashMID == FlashUtils.NAND_MFG_DOSILICON ||
                        device_info.FlashMID == FlashUtils.NAND_MFG_GIGADEVICE ||
                        device_info.FlashMID == FlashUtils.NAND_MFG_MICRON)
                    {
                        addr = 0xD0;  //write by OEM definition
                    }
                    else
                    {
                        ret = UErrno.SYS_PARAM;
                    }
                    break;
                default:
                    ret = UErrno.SYS_PARAM;
                    break;
            }

            if (ret == UErrno.OK)
            {
                byte val = 0;
                try
                {
                    // Parses as hex with an optional 0x prefix, so "0x3C" becomes 60. The text box
                    // allows four characters, so "1FF" fits but overflows a byte. The exception is
                    // caught and becomes SYS_PARAM, and nothing is written.
                    val = Convert.ToByte(textBox_NandTxStsRegVal.Text, 16);
                }catch(Exception)
                {
                    ret = UErrno.SYS_PARAM;
                }
                
                if (ret == UErrno.OK)
                {
                    // The write is attempted only when both the address choice and the value parse
                    // were valid.
                    ret = mDownloadInterface.Download_UsbWriteNandStatusRegister(cmd, addr, val);
                    if (ret == UErrno.OK)
                    {
                        AlarmUtils.HandleAlarm(this, AlarmLevel.Info, "Succeed to write flash register.");
                    }
                    else
                    {
                        AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Fail to write flash register: {0}!", UErrno.GetErrorText(ret));
                    }
                }
                else
                {
                    AlarmUtils.HandleAlarm(this, AlarmLevel.Error, "Invalid register value: {0}!", textBox_NandTxStsRegVal.Text);
                }
            }
            else
            {
                AlarmUtils.HandleAlarm(this, AlarmLevel.Warning, "Operation NOT supported!");
            }
            return ret;

        }

        /// <summary>
        /// Called from the worker thread in DoWork and from the UI thread on completion. When
        /// called off the UI thread, it re-enters itself through a synchronous Invoke so the
        /// buttons are always changed on the UI thread.
        /// </summary>
        private void UpdateNandButtonStatus(bool status)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(UpdateNandButtonStatus), status);
                return;
            }
            button_NandRxStatus.Enabled = status;
            button_NandTxStatus.Enabled = status;
        }

    }
}
