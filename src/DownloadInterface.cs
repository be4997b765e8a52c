/*
 * The contract the download code uses to reach a device: opening and closing the serial port,
 * logging, preparation steps that take a BackgroundWorker, device info, and raw access to NAND and
 * NOR status registers and bad-block marks. Methods that return int report a status, and any byte
 * results come back through out or ref parameters.
 */
using System;
using System.ComponentModel;

namespace ImageTool
{
    public interface DownloadInterface
    {
        bool Download_OpenSerialPort();

        void Download_CloseSerialPort();

        bool Download_IsSerialPortOpen();

        bool Download_IsUsb();

        void Download_UpdateLog(string log);

        int Download_UsbPrepare(BackgroundWorker worker);

        int Download_XmPrepare(BackgroundWorker worker);

        UDeviceInfo Download_UsbGetDeviceInfo();

        int Download_UsbCheckNandBadBlock(UInt32 address, out byte status);

        int Download_UsbCheckNandPageStatus(UInt32 address, out byte status);

        /// <summary>
        /// Because pageStatus is passed by ref, the implementation may replace the caller's array
        /// as well as fill it.
        /// </summary>
        int Download_UsbCheckNandBlockStatus(UInt32 address, out byte blockStatus, ref UInt64[] pageStatus);

        int Download_UsbMarkBadBlock(UInt32 address, bool bad);

        /// <summary>
        /// Unlike the Usb variant, this one returns a single status byte rather than an array.
        /// </summary>
        int Download_XmReadNorStatusRegister(ref byte status, byte cmd, byte len);

        int Download_XmWriteNorStatusRegister(byte cmd, byte len, byte[] status);

        int Download_UsbReadNorStatusRegister(ref byte[] status, byte cmd, byte len);

        int Download_UsbReadNandStatusRegister(byte cmd, byte address, out byte status);

        int Download_UsbWriteNorStatusRegister(byte cmd, byte len, byte[] status);

        int Download_UsbWriteNandStatusRegister(byte cmd, byte address, byte status);
    }
}
