using System;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace ImageTool
{
	public class UBurn
	{
		/*
		 * Host-DUT packet format for command and response:
		 *
		 *                        Packet
		 * ------------------------------------------------------
		 * Opcode | PacketNo | Addr   | Data
		 * 1 byte | 1 byte   | 4 byte | ...
		 *
		 * Opcode: to start STX packet
		 *          - command    : STX (0x02)
		 *          - response   : ACK (0x06) / NAK (0x15)
		 *
		 * Packet no: index of each group of packet of each command
		 *
		 * Addr: address to store/load data of each page
		 *       - read/write operation: NOR and NAND flash address
		 *       - other operation: no address needed but reserved with 0xFFFFFFFF
		 *
		 * Data: data payload of packet
		 *       - write command : write data of each page + checksum (1 byte)
		 *       - read command  : no payload
		 *       - other command : may have payload
		 *
		 */
		private const byte STX = 0x02; // Host-DUT STX action
		private const byte EOT = 0x04; // Host-DUT terminate
		private const byte BAUDSET = 0x05; // Host-DUT baud set
		private const byte ACK = 0x06; // Host-DUT acknowledge
		private const byte NAK = 0x15; // Host-DUT not acknowledge
		private const byte ESC = 0x1B; // Host-DUT escape to IDLE state

		/*
		 * Host-DUT opcode for STX action
		 */
		private const byte XM_ERASE = 0x17; // Erase NOR flash
		private const byte XM_READ = 0x20; // Read NOR flash
		private const byte XM_RXSTS = 0x21; // Read NOR flash status register
		private const byte XM_TXSTS = 0x26; // Write NOR flash status register
		private const byte XM_CHKSM = 0x27; // Checksum NOR flash address range
		private const byte ERR = 0x80; // Host-DUT error code
		private const byte QUERY = 0x81; // Host-DUT query
		private const byte NEXTOP = 0x82; // Host-DUT next operation
		private const byte DM_ERASE = 0x83; // Erase NAND flash block
		private const byte DM_READ = 0x84; // Read NAND flash page
		private const byte DM_CHKBAD = 0x85; // Check Bad Block
		private const byte DM_MKBAD = 0x86; // Mark Bad Block
		private const byte DM_RXSTS = 0x87; // Read NAND flash register
		private const byte DM_TXSTS = 0x88; // Write NAND flash register
		private const byte DM_CHKSM = 0x89; // Checksum NAND flash address range
		private const byte DM_CHKBLK = 0x8A; // Check NAND flash block status
		private const byte DM_CHKPAGE = 0x8B; // Check NAND flash page status

		// Host resend count when request fail at protocol level (timeout/unexpected response/bad checksum...)
		private const int RequestRetryCnt = 6;

		// Host-DUT QUERY response payload length
		private const int QueryPayloadSize = 129;// 81 bytes in SDK 2.0 Release, Align to 4

		/*
		 * Command packet
		 */
		public const int PageSize1KB = 1 * 1024; // 1KB
		public const int PageSize2KB = 2 * 1024; // 2KB
		public const int PageSize4KB = 4 * 1024; // 4KB
		private const int PayloadExtraSize = 8; // addr: 4 bytes + checksum: 1 byte + padding align to 2: 3 bytes

		/*
		 * Communication configuration
		 * Request/response timeout limit configuration: 60 seconds
		 * Buffer size configuration: 4104 bytes (page size 4096 + padding 8)
		 */
		private const int RxTimeout = 60000; // normal mode: recv operation timeout (except read operation)
		private const int TxTimeout = 60000; // normal mode: send operation timeout (except write operation)

		/*
		 * STX protocol: indexes and length
		 */
		private const int StxOffset_Opcode = 0;
		private const int StxOffset_PacketNo = 1;
		private const int StxOffset_Addr = 3;
		private const int StxOffset_Data = 7;
		private const int StxAddrLen = 4;
		private const int StxPacketBaseLen = 8; // 1 + 1 + 1 + 4 + 1
		private const byte StxPaddingByte = 0xFF;

		//QUERY response data offset
		private const int QueryInfoOffset_DID = 0; //[0:1] Reserved
		private const int QueryInfoOffset_ImageType = 2; //[2:3] Reserved

		private const int QueryInfoOffset_CmdSetVersion = 4; //[4:5] Reserved
		private const int QueryInfoOffset_BootMediaType = 6; //[6]   0: NOR Flash, 1: NAND Flash

		private const int QueryInfoOffset_FlashMID = 7; //[7]        Manufacture ID: 1 byte, e.g. 0x98 (Toshiba),  0xEC(Samsung), 0x2C(Micron)
		private const int QueryInfoOffset_FlashDID = 8; //[8:9]      Part Number ID: 2 bytes, e.g. binary(1101 0010): Bit0: LSB 0, Bit1: LSB 1, Bit2: Memory Cell Level,
                                                        //                                    Bit4:Page Size, Bit5: Spare Size, Bit7: Multi-plane
		private const int QueryInfoOffset_FlashMFG = 10; //[10:21]    Manufacture string: 12 bytes, e.g. NAND_TOSHIBA
		private const int QueryInfoOffset_FlashModel = 22; //[22:41]   Chip Model: 20 bytes, e.g. TC58NYG1S3HBAI6

		private const int QueryInfoOffset_FlashPageSize = 42; //[42:45]    Page data size in bytes: 4 bytes, e.g. 0x800 = 2048 = 2K bytes
		private const int QueryInfoOffset_FlashOobSize = 46; //[46:47]    OOB (Spare Area) in besides in bytes: 2 bytes, e.g. 0x80 = 128 bytes

		private const int QueryInfoOffset_FlashPagesPerBlock = 48; //[48:51]    Pages per block: 4 bytes, e.g. 0x40 = 64 pages
		private const int QueryInfoOffset_FlashBlocksPerLun = 52; //[52:55]    Blocks per LUN: 4 bytes, e.g. 0x800 = 2048 blocks
		private const int QueryInfoOffset_FlashLunsPerTarget = 56; //[56]        LUNs per target: 1 byte, e.g. 0x01 = 1 LUN
		private const int QueryInfoOffset_FlashMaxBadBlocksPerLun = 57; //[57:58]    Max bad blocks per LUN: 2 bytes, e.g. 0x14 = 20 bad blocks

		private const int QueryInfoOffset_FlashReqHostEccLevel = 59; //[59]   Require host ECC Level: 1 byte, e.g. 0x04 = 4 bits per 512 bytes
		private const int QueryInfoOffset_FlashTargets = 60; //[60]   Flash targets: 1 byte, e.g. 0x01 = 1 target
		private const int QueryInfoOffset_FlashCapacity = 61; //[61:64]  Flash capacity: 4 bytes, e.g. 0x2000 = 8192 = 8 Gb
                                                              //[64:127 | 65] Reserved
		private const int QueryInfoOffset_Checksum = 0x80; //[128]       Checksum for all above is 129 bytes

		// CFG has following valid bits for NAND.
		// Bit 3 indicate if always erase block before programming
		public const uint CFG_NAND_BITFLIP_FAIL_LEVEL_MASK = 0x00000003;
		public const uint CFG_NAND_BITFLIP_FAIL_AT_ERROR = 0x00000000;
		public const uint CFG_NAND_BITFLIP_FAIL_AT_FATAL = 0x00000001;

		public const uint CFG_FLASH_ERASE_STRATEGY_MASK = 0x0000000C;
		public const uint CFG_FLASH_ERASE_BEFORE_WRITE = 0x00000000;
		public const uint CFG_FLASH_ERASE_AT_WRITE = 0x00000004;

		// Page status for command DM_CHKBLK: response is 16 bytes status (128 pages in 32k byes block)
		public const byte NAND_PAGE_STATUS_MASK = 0x03;
		public const byte NAND_PAGE_STATUS_OK = 0x00;
		public const byte NAND_PAGE_STATUS_WARN = 0x01;
		public const byte NAND_PAGE_STATUS_ERROR = 0x02;
		public const byte NAND_PAGE_STATUS_FATAL = 0x03;

		// Operations for command NEXTOP
		public const byte NEXTOP_NONE = 0; // Keep current mode
		public const byte NEXTOP_RESET = 1; // Reset system
		public const byte NEXTOP_RESET_WITH_DOWNLOAD_MODE = 2; // Reset system with download mode

		/*
		 * Device operation timeout limit configuration
		 * Timeout_Default          : 100 ms
		 * Timeout_NorEraseBlock    : Timeout_Default
		 * Timeout_NorReadPage      : Timeout_Default
		 * Timeout_NorWritePage     : Timeout_Default
		 * Timeout_NandEraseBlock   : Timeout_Default
		 * Timeout_NandReadPage     : Timeout_Default
		 * Timeout_NandWritePage    : Timeout_Default
		 */
		private const int Timeout_Default = 100; //ms
		private const int Timeout_NorEraseBlock = Timeout_Default; //ms
		private const int Timeout_NorReadPage = Timeout_Default; //ms
		private const int Timeout_NorWritePage = Timeout_Default; //ms
		private const int Timeout_NandEraseBlock = Timeout_Default; //ms
		private const int Timeout_NandReadPage = Timeout_Default; //ms
		private const int Timeout_NandWritePage = Timeout_Default; //ms

		// Default Rx/Tx buffer size: PageSize4KB + PayloadExtraSize
		private const int BufferSize = PageSize4KB + PayloadExtraSize;

		// Serial port
		private SerialPort mSerialPort;

		// RX/TX buffer
		private byte[] mRxBuffer = new byte[BufferSize];
		private byte[] mTxBuffer = new byte[BufferSize];

		// DUT device information
		private UDeviceInfo mDeviceInfo;
		public UDeviceInfo DeviceInfo
		{
			get { return mDeviceInfo; }
		}

		// Operation packet number, for match command and response
		private byte mStxPacketNo = 0x01;

		public const uint FLASH_BASE_ADDR = 0x08000000;

		public UBurn(SerialPort port)
		{
			mSerialPort = port;
			mSerialPort.ReadBufferSize = BufferSize;
			mSerialPort.WriteBufferSize = BufferSize;
			mSerialPort.ReadTimeout = RxTimeout;
			mSerialPort.WriteTimeout = TxTimeout;
			mDeviceInfo = new UDeviceInfo();
		}

		/*
		 * Cancel flash programming process
		 */
		private void Cancel()
		{
			int retryCnt;
			byte ch = 0;

			try
			{
				for (retryCnt = 0; retryCnt < 3; retryCnt++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteByte(ESC);
					if (ReadByte(ref ch) == ErrorCode.CODE_OK && ch == ACK)
						break;
				}
				mSerialPort.DiscardInBuffer();
			}
			catch (Exception e)
			{
				Console.WriteLine("ESC TX exeption: {0}", e.Message);
			}
		}

		/*
		 * Send single char
		 */
		private void WriteByte(byte b)
		{
			byte[] buf = new byte[1];
			buf[0] = b;
			mSerialPort.Write(buf, 0, 1);
		}

		/*
		 * Send buffer data
		 */
		private void WriteBuffer(byte[] buf, int size)
		{
			mSerialPort.Write(buf, 0, size);
		}

		/*
		 * Receive single char
		 * Return: indicate the operation status
		 *         0   : OK
		 *         Err : Error
		 */
		private int ReadByte(ref byte ch, uint timeoutInMilliseconds)
		{
			int retVal = ErrorCode.CODE_SERIAL_READ_TIMEOUT;
			do
			{
				try
				{
					if (mSerialPort.BytesToRead > 0)
					{
						int i = mSerialPort.ReadByte();
						if (i >= 0)
						{
							ch = (byte)(i & 0xFF); // mask 8 bits
							retVal = ErrorCode.CODE_OK;
							break;
						}
					}
				}
				catch (Exception)
				{
					retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
				}
				if (retVal == ErrorCode.CODE_OK)
					break;

				SysUtils.AccurateWait(10); //sleep to release CPU: 10 ms
				timeoutInMilliseconds -= Math.Min(timeoutInMilliseconds, 10);
			} while (timeoutInMilliseconds > 0);

			return retVal;
		}

		private int ReadByte(ref byte ch)
		{
			return ReadByte(ref ch, Timeout_Default);
		}

		/*
		 * Receive buffer data
		 * Return: indicate the operation status
		 *         0   : OK
		 *         Err : Error
		 */
		private int ReadBuffer(ref byte[] buf, int offset, int size)
		{
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;
			int len = 0;
			try
			{
				while (len < size)
				{
					len += mSerialPort.Read(buf, offset + len, size - len);
				}
				retVal = ErrorCode.CODE_OK;
			}
			catch (Exception e)
			{
				Console.WriteLine("Serial port read exeption: " + e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		/*
		 * Calculate buffer checksum by sum all bytes
		 */
		internal static int VerifyChecksum(byte[] buf, int index, int sz)
		{
			int retVal = ErrorCode.CODE_PROTOCOL_DATA_CHECKSUM;
			int i;
			byte checksum = 0;
			byte expected = 0;

			expected = buf[sz + index]; // last byte
			for (i = 0; i < sz; i++)
			{
				checksum += buf[i + index];
			}
			if (checksum == expected)
				retVal = ErrorCode.CODE_OK;

			return retVal;
		}

		/*
		 * Receive data packet (addr + data)
		 * Return: indicate the operation status
		 *         0   : OK
		 *         Err : Error
		 */
		private int ReceiveData(ref byte[] data, int offset, uint timeoutInMilliseconds)
		{
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;
			int pgSize;
			byte ch = 0;
			try
			{
				retVal = ReadByte(ref ch, timeoutInMilliseconds);
				if (retVal == ErrorCode.CODE_OK)
				{
					if (ch == DM_READ && DeviceInfo.BootMediaType == PrivevioFlashType.NAND &&
					   (DeviceInfo.FlashPageSize == PageSize2KB || DeviceInfo.FlashPageSize == PageSize4KB))
					{
						// NAND
						// 2KB/4KB check only
						pgSize = (int)DeviceInfo.FlashPageSize;
						retVal = ReadBuffer(ref data, offset, pgSize + 1); // data + 1 byte: checksum
						if (retVal == ErrorCode.CODE_OK)
						{
							retVal = VerifyChecksum(data, offset, pgSize);
							if (retVal != ErrorCode.CODE_OK)
							{
								Console.WriteLine("READ checksum error: {0}", retVal);
							}
						}
						else
						{
							Console.WriteLine("READ response error: {0}", retVal);
						}
					}
					else if (ch == XM_READ && DeviceInfo.BootMediaType == PrivevioFlashType.NOR && DeviceInfo.FlashPageSize == PageSize1KB)
					{
						// NOR
						// 1K check only
						pgSize = (int)DeviceInfo.FlashPageSize;
						retVal = ReadBuffer(ref data, offset, pgSize + 1); // data + 1 byte: checksum
						if (retVal == ErrorCode.CODE_OK)
						{
							retVal = VerifyChecksum(data, offset, pgSize);
							if (retVal != ErrorCode.CODE_OK)
							{
								Console.WriteLine("READ checksum error: {0}", retVal);
							}
						}
						else
						{
							Console.WriteLine("READ response error: {0}", retVal);
						}
					}
					else if (ch == ERR)
					{
						int value = mSerialPort.ReadByte();
						if (value >= 0)
						{
							retVal = (byte)(value & 0xFF); // mask 8 bits
							Console.WriteLine("READ response error: {0}", retVal);
						}
					}
					else
					{
						retVal = ErrorCode.CODE_PROTOCOL_DATA_TYPE;
						Console.WriteLine("READ response opcode unexpected: {0}", ch);
					}
				}
			}
			catch (Exception e)
			{
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
				Console.WriteLine("READ exeption: {0}", e.Message);
			}
			if (retVal != ErrorCode.CODE_OK)
				mSerialPort.DiscardInBuffer();

			return retVal;
		}

		public void Reset()
		{
			mStxPacketNo = 1;
		}

		public int Activate()
		{
			int retVal = 0;

			// Close serial port
			for (int i = 0; i < 10; i++)
			{
				retVal = 0;
				try
				{
					if (mSerialPort.IsOpen)
					{
						mSerialPort.Close();
					}
					while (mSerialPort.IsOpen) { } // wait
				}
				catch (Exception e)
				{
					Console.WriteLine("Fail to close port {0}: {1}", mSerialPort.PortName, e.Message);
					retVal = 1;
				}
				if (retVal == 0) break;
			}
			SysUtils.AccurateWait(500); // 500 ms

			// Open serial port
			for (int i = 0; i < 100; i++)
			{
				retVal = 0;
				SysUtils.AccurateWait(50); // 50 ms
				try
				{
					mSerialPort.Open();
				}
				catch (Exception)
				{
					retVal = 1;
					Console.WriteLine("Fail to open port {0}, retry cnt {1}", mSerialPort.PortName, i);
				}
				if (retVal == 0) break;
			}

			if (retVal == 0)
			{
				Console.WriteLine("Open port {0} OK", mSerialPort.PortName);
				SysUtils.AccurateWait(100); // 100 ms
			}
			else
			{
				Console.WriteLine("Open port {0} fail: {1}", mSerialPort.PortName, retVal);
			}

			return retVal;
		}

		public bool IsBootFromNAND()
		{
			return (mDeviceInfo.BootMediaType == PrivevioFlashType.NAND);
		}

		public int Transfer(byte[] buf, int offset, int xferSize, int pageSize, uint address, bool isRAM)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte checksum = 0;
			byte value = 0;
			// Send packet - STX
			mTxBuffer[StxOffset_Opcode] = STX;
			mTxBuffer[StxOffset_PacketNo] = mStxPacketNo;
			mTxBuffer[2] = (byte)(~mStxPacketNo); // negative of packet number

			// NAND uses page address, not byte address
			if (IsBootFromNAND() && isRAM == false)
			{
				uint pageAddr = NAND_GetPageAddress(address);
				mTxBuffer[3] = (byte)((pageAddr) & 0xFF);
				mTxBuffer[4] = (byte)((pageAddr >> 8) & 0xFF);
				mTxBuffer[5] = (byte)((pageAddr >> 16) & 0xFF);
				mTxBuffer[6] = (byte)((pageAddr >> 24) & 0xFF);
			}
			else
			{
				mTxBuffer[3] = (byte)(address & 0xFF);
				mTxBuffer[4] = (byte)((address >> 8) & 0xFF);
				mTxBuffer[5] = (byte)((address >> 16) & 0xFF);
				mTxBuffer[6] = (byte)((address >> 24) & 0xFF);
			}
			mTxBuffer = SysUtils.Memset(mTxBuffer, StxOffset_Data, StxPaddingByte, pageSize);
			mTxBuffer = SysUtils.Memcpy(mTxBuffer, StxOffset_Data, buf, offset, xferSize);

			// Calculate checksum
			for (int i = StxAddrLen - 1; i < StxAddrLen - 1 + StxOffset_Data - StxOffset_Addr + pageSize; i++)
			{
				checksum += mTxBuffer[i];
			}
			mTxBuffer[StxOffset_Data + pageSize] = checksum;

			try
			{
				retVal = ErrorCode.CODE_FAIL;
				for (int i = 0; i < RequestRetryCnt; i++) //page retry 6 times
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();

					WriteBuffer(mTxBuffer, StxPacketBaseLen + pageSize);
					retVal = ReadByte(ref value, Timeout_Default + 4900); // + 5 sec
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == ACK)
						{
							// Next STX packet number
							mStxPacketNo++;
							retVal = ErrorCode.CODE_OK;
							break;
						}
						else if (value == ERR)
						{
							retVal = ReadByte(ref value, 10);
							if (retVal == ErrorCode.CODE_OK)
							{
								// Status
								retVal = value;
							}
							else
							{
								retVal = ErrorCode.CODE_RESP_OP_ERR;
							}
							mSerialPort.DiscardInBuffer();
							Console.WriteLine("STX {0} error: {1}", mStxPacketNo, retVal);

							// Next STX packet number
							mStxPacketNo++;
							break; // error: stop retry
						}
						else if (value == NAK)
						{
							retVal = ErrorCode.CODE_RESP_OP_NAK;
							mSerialPort.DiscardInBuffer();
							Console.WriteLine("STX {0} NAK", mStxPacketNo);

							// Next STX packet number
							mStxPacketNo++;
							break; // error: stop retry
						}
						else
						{
							retVal = ErrorCode.CODE_RESP_OP_ERR;
							mSerialPort.DiscardInBuffer();
							Console.WriteLine("STX {0} unexpected response {1}", mStxPacketNo, value);
							// Retry for unexpected response
						}
					}
					else
					{
						Console.WriteLine("STX {0} timeout", mStxPacketNo);
						retVal = ErrorCode.CODE_SERIAL_READ_TIMEOUT;
						// Retry for timeout reason
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("STX {0} exeption: {1}", mStxPacketNo, e.Message);
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
			}
			return retVal;
		}

		public int Handshake()
		{
			byte[] tx_buf = new byte[2] { BAUDSET, 0x00 };
			int retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;

			for (int i = 0; i < 3; i++)
			{
				try
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					mSerialPort.Write(tx_buf, 0, 2); // Hand shake: download mode

					int resp = mSerialPort.ReadByte();
					if (resp == ACK)
					{
						retVal = ErrorCode.CODE_OK;
						break;
					}
					else if (resp == NAK)
					{
						retVal = ErrorCode.CODE_RESP_HANDSHAKE_FL;
						break;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Handshake error: " + e.Message);
				}
			}
			if (retVal == ErrorCode.CODE_RESP_HANDSHAKE_FL)
			{
				Console.WriteLine("Already in floader, reset...");

				retVal = NextOperation(NEXTOP_RESET_WITH_DOWNLOAD_MODE, 0);
				if (retVal != ErrorCode.CODE_OK)
				{
					Console.WriteLine("Fail to reset: 0x{0:X2}", retVal);
					return retVal;
				}

				retVal = Activate();
				if (retVal != ErrorCode.CODE_OK)
				{
					Console.WriteLine("Fail to activate: 0x{0:X2}", retVal);
					return retVal;
				}

				// Handshake again to enter download mode
				for (int i = 0; i < 3; i++)
				{
					retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
					try
					{
						mSerialPort.DiscardInBuffer();
						mSerialPort.DiscardOutBuffer();
						mSerialPort.Write(tx_buf, 0, 2); // Hand shake: download mode

						int resp = mSerialPort.ReadByte();
						if (resp == ACK)
						{
							retVal = ErrorCode.CODE_OK;
							break;
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("Handshake error: " + e.Message);
					}
				}
			}
			return retVal;
		}

		public int EndTransfer()
		{
			int retVal = ErrorCode.CODE_FAIL;
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteByte(EOT);
					if ((byte)mSerialPort.ReadByte() == ACK)
					{
						retVal = ErrorCode.CODE_OK;
						break;
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("EOT error: " + e.Message);
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
			}
			return retVal;
		}

		public int Query(ref UDeviceInfo info, uint config)
		{
			int i;
			int retVal = ErrorCode.CODE_FAIL;
			byte value = 0;

			mTxBuffer[0] = QueryPayloadSize;
			mTxBuffer[1] = (byte)((config) & 0xFF); // CFG
			mTxBuffer[2] = (byte)((config >> 8) & 0xFF); // CFG
			mTxBuffer[3] = (byte)((config >> 16) & 0xFF); // CFG
			mTxBuffer[4] = (byte)((config >> 24) & 0xFF); // CFG

			for (i = 0; i < RequestRetryCnt; i++)
			{
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
				try
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 5);
					retVal = ReadByte(ref value, Timeout_Default + 4900); // + 5 sec
					if (retVal != ErrorCode.CODE_OK)
					{
						Console.WriteLine("NO QUERY response");
						continue;
					}

					if (value == QueryPayloadSize)
					{
						retVal = ReadBuffer(ref mRxBuffer, 0, QueryPayloadSize);
						if (retVal != ErrorCode.CODE_OK)
						{
							Console.WriteLine("QUERY response error: {0}", retVal);
							retVal = ErrorCode.CODE_RESP_OP_ERR; // timeout => convert to FW error
							continue;
						}

						retVal = VerifyChecksum(mRxBuffer, 0, QueryInfoOffset_Checksum); // data size 0x81 - checksum 0x01
						if (retVal != ErrorCode.CODE_OK)
						{
							Console.WriteLine("QUERY checksum error");
							retVal = ErrorCode.CODE_PROTOCOL_DATA_CHECKSUM;
							continue;
						}

						/*
						 *  Device information
						 */
						mDeviceInfo.DID = (UInt16)(mRxBuffer[0] + (mRxBuffer[1] << 8));
						mDeviceInfo.ImageType = (UInt16)(mRxBuffer[2] + (mRxBuffer[3] << 8));
						mDeviceInfo.CmdSetVersion = (UInt16)(mRxBuffer[4] + (mRxBuffer[5] << 8));
						mDeviceInfo.BootMediaType = (mRxBuffer[6] == 0) ? PrivevioFlashType.NOR : PrivevioFlashType.NAND;
						mDeviceInfo.FlashMID = (mRxBuffer[7]);
						mDeviceInfo.FlashDID = (UInt16)(mRxBuffer[8] + (mRxBuffer[9] << 8));
						mDeviceInfo.FlashMFG = Encoding.ASCII.GetString(mRxBuffer, QueryInfoOffset_FlashMFG, 12).TrimEnd();
						mDeviceInfo.FlashModel = Encoding.ASCII.GetString(mRxBuffer, QueryInfoOffset_FlashModel, 20).TrimEnd();
						mDeviceInfo.FlashPageSize = (uint)(mRxBuffer[QueryInfoOffset_FlashPageSize + 0]
									| (mRxBuffer[QueryInfoOffset_FlashPageSize + 1] << 8)
									| (mRxBuffer[QueryInfoOffset_FlashPageSize + 2] << 16)
									| (mRxBuffer[QueryInfoOffset_FlashPageSize + 3] << 24));
						mDeviceInfo.FlashOobSize = (UInt16)(mRxBuffer[QueryInfoOffset_FlashOobSize + 0]
									| mRxBuffer[QueryInfoOffset_FlashOobSize + 1] << 8);
						mDeviceInfo.FlashPagesPerBlock = (uint)((mRxBuffer[QueryInfoOffset_FlashPagesPerBlock + 0])
									| (mRxBuffer[QueryInfoOffset_FlashPagesPerBlock + 1] << 8)
									| (mRxBuffer[QueryInfoOffset_FlashPagesPerBlock + 2] << 16)
									| (mRxBuffer[QueryInfoOffset_FlashPagesPerBlock + 3] << 24));
						mDeviceInfo.FlashBlocksPerLun = (uint)((mRxBuffer[QueryInfoOffset_FlashBlocksPerLun + 0])
									| (mRxBuffer[QueryInfoOffset_FlashBlocksPerLun + 1] << 8)
									| (mRxBuffer[QueryInfoOffset_FlashBlocksPerLun + 2] << 16)
									| (mRxBuffer[QueryInfoOffset_FlashBlocksPerLun + 3] << 24));
						mDeviceInfo.FlashLunsPerTarget = (mRxBuffer[QueryInfoOffset_FlashLunsPerTarget]);
						mDeviceInfo.FlashMaxBadBlocksPerLun = (UInt16)((mRxBuffer[QueryInfoOffset_FlashMaxBadBlocksPerLun + 0])
									| (mRxBuffer[QueryInfoOffset_FlashMaxBadBlocksPerLun + 1] << 8));
						mDeviceInfo.FlashReqHostEccLevel = (mRxBuffer[QueryInfoOffset_FlashReqHostEccLevel]);
						mDeviceInfo.FlashTargets = (mRxBuffer[QueryInfoOffset_FlashTargets]);
						mDeviceInfo.FlashCapacity = (uint)((mRxBuffer[QueryInfoOffset_FlashCapacity + 0])
									| (mRxBuffer[QueryInfoOffset_FlashCapacity + 1] << 8)
									| (mRxBuffer[QueryInfoOffset_FlashCapacity + 2] << 16)
									| (mRxBuffer[QueryInfoOffset_FlashCapacity + 3] << 24));

						info = mDeviceInfo;
						retVal = ErrorCode.CODE_OK;
						break;
					}
					else if (value == ERR)
					{
						retVal = ReadByte(ref value);
						if (retVal == ErrorCode.CODE_OK)
						{
							retVal = value & 0xFF; // mask 8 bits
							Console.WriteLine("QUERY error: {0}", retVal);
							break;
						}
						else
						{
							Console.WriteLine("NO QUERY error code");
							retVal = ErrorCode.CODE_RESP_OP_ERR; // timeout => convert to FW error
							continue;
						}
					}
					else
					{
						retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
					}

				}
				catch (Exception e)
				{
					Console.WriteLine("QUERY exeption: " + e.Message);
					retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
				}
			}
			if (retVal == ErrorCode.CODE_OK)
			{
				Console.WriteLine("QUERY OK");
			}
			else
			{
				Console.WriteLine("QUERY FAIL: 0x{0:X2}", retVal);
				Cancel();
			}
			return retVal;
		}

		public int NextOperation(byte opcode, uint operand)
		{
			int retVal = ErrorCode.CODE_FAIL;
			mTxBuffer[0] = NEXTOP;
			mTxBuffer[1] = opcode;
			mTxBuffer[2] = (byte)((operand) & 0xFF);
			mTxBuffer[3] = (byte)((operand >> 8) & 0xFF);
			mTxBuffer[4] = (byte)((operand >> 16) & 0xFF);
			mTxBuffer[5] = (byte)((operand >> 24) & 0xFF);
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 6);
					if ((byte)mSerialPort.ReadByte() == ACK)
					{
						retVal = ErrorCode.CODE_OK;
						break;
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("NEXTOP error: " + e.Message);
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
			}
			return retVal;
		}

		private int NOR_ReadFlashPage(ref byte[] buf, uint address)
		{
			int retVal = ErrorCode.CODE_FAIL;

			address -= FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000

			mTxBuffer[0] = XM_READ;
			mTxBuffer[1] = (byte)(address & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			try
			{
				mSerialPort.DiscardInBuffer();
				mSerialPort.DiscardOutBuffer();
				WriteBuffer(mTxBuffer, 5);
				retVal = ReceiveData(ref buf, 0, Timeout_NorReadPage);
				if (retVal != ErrorCode.CODE_OK)
				{
					Console.WriteLine("XM_READ address={0:X8} error: {1}", address, retVal);
				}
			}
			catch (Exception e)
			{
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
				Console.WriteLine("XM_READ address={0:X8} exeption: {1}", address, e.Message);
			}
			return retVal;
		}

		public int NOR_EraseFlash(uint address, uint sizeIn4KB)
		{
			uint timeout = ((sizeIn4KB / 10 == 0) ? 1 : sizeIn4KB / 10 + 1) * Timeout_NorEraseBlock;

			byte value = 0;
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;

			address -= FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000

			mTxBuffer[0] = XM_ERASE;
			mTxBuffer[1] = (byte)((address) & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			mTxBuffer[5] = (byte)((sizeIn4KB) & 0xFF);
			mTxBuffer[6] = (byte)((sizeIn4KB >> 8) & 0xFF);
			mTxBuffer[7] = (byte)((sizeIn4KB >> 16) & 0xFF);
			mTxBuffer[8] = (byte)((sizeIn4KB >> 24) & 0xFF);
			try
			{
				for (int i = 0; i < 3; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 9);
					retVal = ReadByte(ref value, timeout);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == ACK)
						{
							// Operation finished
							retVal = ErrorCode.CODE_OK;
							break;
						}
						if (value == ERR)
						{
							retVal = ReadByte(ref value, 10); // Status
							if (retVal == ErrorCode.CODE_OK)
							{
								retVal = value;
								Console.WriteLine("NOR erase addr=0x{0:X8} size=0x{1:X4} fail: {2}", address, sizeIn4KB, retVal);
								break;
							}
							else
							{
								retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
							}
						}
						else
						{
							// Retry
							retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
						}
					}
					// else retry for timeout
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("NOR erase addr=0x{0:X8} size=0x{1:X4} error: {2}", address, sizeIn4KB, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		/* Winbond W25Q32BV/W25Q32BW spec
		StatueRegister-1	StatueRegister-2	StatueRegister-3
		-------------------	-------------------	-------------------
		[7]    SRP0			[15]    SUS			[23]	-
		[6]    BP2			[14]    CMP			[22]	DRV[1]
		[5]    BP1			[13]    LB3			[21]	DRV[0]
		[4]    BP0			[12]    LB2			[20]	-
		[3]    TB			[11]    LB1			[19]	-
		[2]    SEC			[10]    -			[18]	-
		[1]	   SRP1			[9]		-			[17]	-
		[0]    BUSY			[8]		QE			[16]	HOLD/RST

		Winbond W25Q32BV                                | Winbond W25Q32BW
		------------------------------------------------|---------------------------------------------------
		SR:BP2-1-0  Blocks  Addresses       Density     | SR:BP2-1-0    Blocks  Addresses           Density
		x000        None    NONE            None        | 0h0h           32h    3F0000h to 3FFFFFh      256KB
		x001        Upper   64 to 65        128KB       | 0h1h           32h    3E0000h to 3FFFFFh      512KB
		x010        Upper   64 to 67        256KB       | 0h2h           32h    3C0000h to 3FFFFFh      1MB
		x011        Upper   64 to 71        512KB       | 0h3h           32h    380000h to 3FFFFFh      2MB
		x100        Upper   64 to 79        1MB         | 0h4h           32h    300000h to 3FFFFFh      4MB
		x101        All     0 to 79         2MB         | 0h5h           32h    000000h to 3FFFFFh      ALL
		x110        All     0 to 79         2MB         | 0h6h           32h    000000h to 3FFFFFh      ALL
		OTP         None    NONE            None        | 1000          None   None                    None
		*/
		public int NOR_ReadStatusRegister(ref byte[] status, byte cmd, byte len)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte value = 0;

			mTxBuffer[0] = XM_RXSTS;
			mTxBuffer[1] = cmd;
			mTxBuffer[2] = len;
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 3);
					retVal = ReadByte(ref value);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == XM_RXSTS)
						{
							retVal = ReadBuffer(ref mRxBuffer, 0, len);
							if (retVal == ErrorCode.CODE_OK)
							{
								status[0] = mRxBuffer[0];
								if (len == 2)
									status[1] = mRxBuffer[1];
								break;
							}
							else
							{
								Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} error: {2}", cmd, len, retVal);
							}
						}
						else
						{
							Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} fail: got unexpected response opcode {2}", cmd, len, value);
							retVal = ErrorCode.CODE_RESP_OP_DATA;
						}
					}
					else
					{
						Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} fail: {2}", cmd, len, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} error: {2}", cmd, len, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		public int NOR_WriteStatusRegister(byte cmd, byte len, byte[] value)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte ack_nak = 0;

			mTxBuffer[0] = XM_TXSTS;
			mTxBuffer[1] = cmd;
			mTxBuffer[2] = len;
			mTxBuffer[3] = value[0];
			if (len == 2)
			{
				mTxBuffer[4] = value[1];
			}
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 3 + len);
					retVal = ReadByte(ref ack_nak);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (ack_nak == ACK)
						{
							break;
						}
						else
						{
							if (len == 1)
							{
								Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} val={2:X2} error: got unexpected response opcode {3}", cmd, len, value[0], ack_nak);
							}
							else
							{
								Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} val={2:X4} error: got unexpected response opcode {3}", cmd, len, (value[0] + (value[1] << 8)), ack_nak);
							}
							retVal = ErrorCode.CODE_RESP_OP_ERR;
						}
					}
					else
					{
						if (len == 1)
						{
							Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} val={2:X2} error: {3}", cmd, len, value[0], retVal);
						}
						else
						{
							Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} val={2:X4} error: {3}", cmd, len, (value[0] + (value[1] << 8)), retVal);
						}
					}
				}
			}
			catch (Exception e)
			{
				if (len == 1)
				{
					Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} val={2:X2} exeption: {3}", cmd, len, value[0], e.Message);
				}
				else
				{
					Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} val={2:X4} exeption: {3}", cmd, len, (value[0] + (value[1] << 8)), e.Message);
				}
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
			}
			return retVal;
		}

		public int NOR_CalculateChecksum(ref uint result, uint address, uint size)
		{
			Byte value = 0;

			address -= FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000

			mTxBuffer[0] = XM_CHKSM;
			mTxBuffer[1] = (byte)(address & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			mTxBuffer[5] = (byte)((size) & 0xFF);
			mTxBuffer[6] = (byte)((size >> 8) & 0xFF);
			mTxBuffer[7] = (byte)((size >> 16) & 0xFF);
			mTxBuffer[8] = (byte)((size >> 24) & 0xFF);
			mSerialPort.DiscardInBuffer();
			mSerialPort.DiscardOutBuffer();
			WriteBuffer(mTxBuffer, 9);
			uint timeout = Math.Max(((size / PageSize1KB) == 0 ? 1 : (size / PageSize1KB) + 1), Timeout_Default + 4900); // + 5 sec
			int retVal = ReadByte(ref value, timeout);
			if (retVal == ErrorCode.CODE_OK)
			{
				if (value == XM_CHKSM)
				{
					retVal = ReadBuffer(ref mRxBuffer, 0, 4);
					if (retVal == ErrorCode.CODE_OK)
					{
						result = (uint)(mRxBuffer[0] + (mRxBuffer[1] << 8) + (mRxBuffer[2] << 16) + (mRxBuffer[3] << 24));
					}
				}
				else
				{
					retVal = ErrorCode.CODE_RESP_OP_ERR;
				}
			}

			return retVal;
		}

		// Read N pages from address
		public int NOR_ReadFlash(uint address, uint sizeIn1KB, string file)
		{
			int retVal = ErrorCode.CODE_FAIL;
			uint page = address;
			using (BinaryWriter rxfile = new BinaryWriter(File.Open(file, FileMode.Create)))
			{
				try
				{
					for (uint i = 0; i < sizeIn1KB; i++, page += PageSize1KB) // each 1024 bytes
					{
						retVal = NOR_ReadFlashPage(ref mRxBuffer, page);
						if (retVal == ErrorCode.CODE_OK)
						{
							rxfile.Write(mRxBuffer, 0, PageSize1KB);
						}
						else
						{
							Console.WriteLine("rx_data is null");
							break;
						}
					}
				}
				catch (Exception e)
				{
					retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
					Console.WriteLine("Read NOR flash address = {0: X6} exception: {1}", page, e.Message);
				}
				finally
				{
					rxfile.Close();
				}
			}

			return retVal;
		}

		private int NAND_ReadFlashPage(ref byte[] buf, uint address)
		{
			int retVal = ErrorCode.CODE_FAIL;
			mTxBuffer[0] = DM_READ;
			mTxBuffer[1] = (byte)(address & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			try
			{
				mSerialPort.DiscardInBuffer();
				mSerialPort.DiscardOutBuffer();
				WriteBuffer(mTxBuffer, 5);
				retVal = ReceiveData(ref buf, 0, Timeout_NandReadPage);
				if (retVal != ErrorCode.CODE_OK)
				{
					Console.WriteLine("DM_READ address={0:X8} error: {1}", address, retVal);
				}
			}
			catch (Exception e)
			{
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
				Console.WriteLine("DM_READ address={0:X8} exeption: {1}", address, e.Message);
			}
			return retVal;
		}

		public int NAND_EraseFlashBlock(uint address, bool force)
		{
			byte value = 0;
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;
			mTxBuffer[0] = DM_ERASE;
			mTxBuffer[1] = (byte)(force ? 1 : 0);
			mTxBuffer[2] = (byte)((address) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[5] = (byte)((address >> 24) & 0xFF);
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 6);
					retVal = ReadByte(ref value, Timeout_NandEraseBlock);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == ACK)
						{
							// Operation finished
							Console.WriteLine("NAND erase addr=0x{0:X8} OK", address);
							break;
						}
						if (value == ERR)
						{
							retVal = ReadByte(ref value, 10); // status
							if (retVal == ErrorCode.CODE_OK)
							{
								retVal = value;
								Console.WriteLine("NAND erase addr=0x{0:X8} error: {1}", address, retVal);
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("NAND erase addr=0x{0:X8} error: no ERR payload {1}", address, retVal);
							}
						}
						else
						{
							// Retry
							retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
							Console.WriteLine("NAND erase addr=0x{0:X8} error: expected ACK/ERR response got {1}", address, value);
						}
					}
					else
					{
						// retry for timeout
						Console.WriteLine("NAND erase addr=0x{0:X8} no response: {1}", address, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("NAND erase addr=0x{0:X8} exeption: {1}", address, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		public bool NAND_Is4KBPage()
		{
			return (mDeviceInfo.FlashPageSize == PageSize4KB);
		}

		public uint NAND_GetPageAddress(uint address)
		{
			address -= FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000
			return (address / mDeviceInfo.FlashPageSize);
		}

		/*
		 * Get page address (aligned to block base)
		 *
		 * @return page address in block
		 */
		public uint NAND_GetBlockAlignedPageAddress(uint address)
		{
			address -= FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000
			address -= (address % mDeviceInfo.FlashBlockSize); // block base address
			address = address / mDeviceInfo.FlashPageSize; // page index of block base

			return address;
		}

		public uint NAND_GetSizeInPage(uint size)
		{
			return ((size / mDeviceInfo.FlashPageSize)
					+ ((size % mDeviceInfo.FlashPageSize) == 0 ? 0u : 1u));
		}

		public int NAND_EraseFlash(uint address, uint size, bool force)
		{
			int result = ErrorCode.CODE_OK;
			int retVal = ErrorCode.CODE_FAIL;
			uint blockBaseAddr = NAND_GetBlockAlignedPageAddress(address);
			uint blockPageSize = (mDeviceInfo.FlashBlockSize / mDeviceInfo.FlashPageSize);
			uint blockCnt = (size / blockPageSize) + ((size % blockPageSize) == 0 ? 0u : 1u);
			Console.WriteLine("NAND_EraseFlashBlock addr=0x{0:X8} size={1} blocks={2}", address, size, blockCnt);
			for (uint i = 0; i < blockCnt; i++, blockBaseAddr += blockPageSize)
			{
				retVal = NAND_EraseFlashBlock(blockBaseAddr, force);

				switch (retVal)
				{
					case ErrorCode.CODE_OK:					// Erase OK
					case ErrorCode.CODE_FLASH_WARN_BAD_BLOCK:      // Fail: bad block
					case ErrorCode.CODE_FLASH_ERR_BAD_BLOCKS:
						continue;
					default:
						Console.WriteLine("NAND_EraseFlashBlock addr=0x{0:X8} error={1}", address, retVal);
						result = retVal;
						break;
				}
				break;
			}
			return result;
		}

		public int NAND_CheckBadBlock(uint address, out byte status)
		{
			byte value = 0;
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;

			status = 0;

			mTxBuffer[0] = DM_CHKBAD;
			mTxBuffer[1] = (byte)((address) & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 5);
					retVal = ReadByte(ref value, Timeout_NandEraseBlock);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == DM_CHKBAD)
						{
							retVal = ReadByte(ref value, 10); // Status
							if (retVal == ErrorCode.CODE_OK)
							{
								// Block Status
								status = value;
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("DM_CHKBAD addr=0x{0:X8} error: no DM_CHKBAD payload {1}", address, retVal);
							}
						}
						else if (value == ERR)
						{
							retVal = ReadByte(ref value, 10); // Status
							if (retVal == ErrorCode.CODE_OK)
							{
								retVal = value;
								Console.WriteLine("DM_CHKBAD addr=0x{0:X8} error: {1}", address, retVal);
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("DM_CHKBAD addr=0x{0:X8} error: no ERR payload {1}", address, retVal);
							}
						}
						else
						{
							// Retry
							retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
							Console.WriteLine("DM_CHKBAD addr=0x{0:X8} error: expected DM_CHKBAD/ERR response got {1}", address, value);
						}
					}
					else
					{
						// retry for timeout
						Console.WriteLine("DM_CHKBAD addr=0x{0:X8} no response: {1}", address, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("DM_CHKBAD addr=0x{0:X8} exeption: {1}", address, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		public int NAND_MarkBadBlock(uint address)
		{
			byte value = 0;
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;
			mTxBuffer[0] = DM_MKBAD;
			mTxBuffer[1] = (byte)((address) & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 5);
					retVal = ReadByte(ref value, Timeout_NandEraseBlock);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == ACK)
						{
							// Operation finished
							Console.WriteLine("DM_MKBAD addr=0x{0:X8} OK", address);
							break;
						}
						if (value == ERR)
						{
							retVal = ReadByte(ref value, 10); // status
							if (retVal == ErrorCode.CODE_OK)
							{
								retVal = value;
								Console.WriteLine("DM_MKBAD addr=0x{0:X8} error: {1}", address, retVal);
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("DM_MKBAD addr=0x{0:X8} error: no ERR payload {1}", address, retVal);
							}
						}
						else
						{
							// Retry
							retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
							Console.WriteLine("DM_MKBAD addr=0x{0:X8} error: expected ACK/ERR response got {1}", address, value);
						}
					}
					else
					{
						// retry for timeout
						Console.WriteLine("DM_MKBAD addr=0x{0:X8} no response: {1}", address, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("DM_MKBAD addr=0x{0:X8} exeption: {1}", address, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		public int NAND_CheckNandBlockStatus(uint address, out byte blockStatus, ref ulong[] pageStatus)
		{
			byte value = 0;
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;
			//block status
			blockStatus = 0;
			pageStatus[0] = 0;
			pageStatus[1] = 0;

			mTxBuffer[0] = DM_CHKBLK;
			mTxBuffer[1] = (byte)((address) & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 5);
					retVal = ReadByte(ref value, Timeout_NandReadPage * mDeviceInfo.FlashPagesPerBlock);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == DM_CHKBLK)
						{

							retVal = ReadBuffer(ref mRxBuffer, 0, 17); // Status
							if (retVal == ErrorCode.CODE_OK)
							{
								// Block Status
								blockStatus = mRxBuffer[0];
								pageStatus[0] = mRxBuffer[1] + ((ulong)mRxBuffer[2] << 8) + ((ulong)mRxBuffer[3] << 16) + ((ulong)mRxBuffer[4] << 24)
									+ ((ulong)mRxBuffer[5] << 32) + ((ulong)mRxBuffer[6] << 40) + ((ulong)mRxBuffer[7] << 48) + ((ulong)mRxBuffer[8] << 56);
								pageStatus[1] = mRxBuffer[9] + ((ulong)mRxBuffer[10] << 8) + ((ulong)mRxBuffer[11] << 16) + ((ulong)mRxBuffer[12] << 24)
									+ ((ulong)mRxBuffer[13] << 32) + ((ulong)mRxBuffer[14] << 40) + ((ulong)mRxBuffer[15] << 48) + ((ulong)mRxBuffer[16] << 56);
								Console.WriteLine("DM_CHKBLK addr=0x{0:X8} result: block status = 0x{1:X2}, page status = 0x{2:X16}{3:X16}", address, blockStatus, pageStatus[1], pageStatus[0]);
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("DM_CHKBLK addr=0x{0:X8} error: no DM_CHKBLK payload {1}", address, retVal);
							}
						}
						else if (value == ERR)
						{
							retVal = ReadByte(ref value, 10); // Status
							if (retVal == ErrorCode.CODE_OK)
							{
								retVal = value;
								Console.WriteLine("DM_CHKBLK addr=0x{0:X8} error: {1}", address, retVal);
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("DM_CHKBLK addr=0x{0:X8} error: no ERR payload {1}", address, retVal);
							}
						}
						else
						{
							// Retry
							retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
							Console.WriteLine("DM_CHKBLK addr=0x{0:X8} error: expected DM_CHKBLK/ERR response got {1}", address, value);
						}
					}
					else
					{
						// retry for timeout
						Console.WriteLine("DM_CHKBLK addr=0x{0:X8} no response: {1}", address, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("DM_CHKBLK addr=0x{0:X8} exeption: {1}", address, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		public int NAND_CheckNandPageStatus(uint address, out byte status)
		{
			byte value = 0;
			int retVal = ErrorCode.CODE_SERIAL_READ_FAIL;

			status = 0;
			mTxBuffer[0] = DM_CHKPAGE;
			mTxBuffer[1] = (byte)((address) & 0xFF);
			mTxBuffer[2] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((address >> 24) & 0xFF);
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 5);
					retVal = ReadByte(ref value, Timeout_NandReadPage);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == DM_CHKPAGE)
						{

							retVal = ReadByte(ref value, 10); // Status
							if (retVal == ErrorCode.CODE_OK)
							{
								// page status
								status = value;
								Console.WriteLine("DM_CHKPAGE addr=0x{0:X8} result: {1}", address, status);
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("DM_CHKPAGE addr=0x{0:X8} error: no DM_CHKPAGE payload {1}", address, retVal);
							}
						}
						else if (value == ERR)
						{
							retVal = ReadByte(ref value, 10); // Status
							if (retVal == ErrorCode.CODE_OK)
							{
								retVal = value;
								Console.WriteLine("DM_CHKPAGE addr=0x{0:X8} error: {1}", address, retVal);
								break;
							}
							else
							{
								// No status: FW not support error code
								Console.WriteLine("DM_CHKPAGE addr=0x{0:X8} error: no ERR payload {1}", address, retVal);
							}
						}
						else
						{
							// Retry
							retVal = ErrorCode.CODE_RESP_OP_ERR; // convert to firmware error
							Console.WriteLine("DM_CHKPAGE addr=0x{0:X8} error: expected DM_CHKPAGE/ERR response got {1}", address, value);
						}
					}
					else
					{
						// retry for timeout
						Console.WriteLine("DM_CHKPAGE addr=0x{0:X8} no response: {1}", address, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("DM_CHKPAGE addr=0x{0:X8} exeption: {1}", address, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		// Read 1 byte from address
		public int NAND_ReadStatusRegister(byte cmd, byte address, out byte status)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte value = 0;
			mTxBuffer[0] = DM_RXSTS;
			mTxBuffer[1] = cmd;
			mTxBuffer[2] = address;
			status = 0;
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 3);
					retVal = ReadByte(ref value);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == DM_RXSTS)
						{
							retVal = ReadByte(ref value);
							if (retVal == ErrorCode.CODE_OK)
							{
								status = value;
								break;
							}
							else
							{
								Console.WriteLine("DM_RXSTS cmd={0:X2} addr={1} error: {2}", cmd, address, retVal);
							}
						}
						else
						{
							Console.WriteLine("DM_RXSTS cmd={0:X2} addr={1} error: got unexpected response opcode {2}", cmd, address, value);
							retVal = ErrorCode.CODE_RESP_OP_DATA;
						}
					}
					else
					{
						Console.WriteLine("DM_RXSTS cmd={0:X2} addr={1} error: {2}", cmd, address, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("XM_RXSTS cmd={0:X2} addr={1} exeption: {2}", cmd, address, e.Message);
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return retVal;
		}

		// Write 1 byte to address
		public int NAND_WriteStatusRegister(byte cmd, byte address, byte value)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte ack_nak = 0;

			mTxBuffer[0] = DM_TXSTS;
			mTxBuffer[1] = cmd;
			mTxBuffer[2] = address;
			mTxBuffer[3] = value;
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 4);
					retVal = ReadByte(ref ack_nak);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (ack_nak == ACK)
						{
							break;
						}
						else
						{
							Console.WriteLine("DM_TXSTS cmd={0:X2} addr={1} val={2:X2} fail: got unexpected response opcode {3}", cmd, address, value, ack_nak);
							retVal = ErrorCode.CODE_RESP_OP_ERR;
						}
					}
					else
					{
						Console.WriteLine("DM_TXSTS cmd={0:X2} addr={1} val={2:X2} error: {3}", cmd, address, value, retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("DM_TXSTS cmd={0:X2} addr={1} val={2:X2} error: {3}", cmd, address, value, e.Message);
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
			}
			return retVal;
		}

		public int NAND_CalculateChecksum(uint start, uint end, uint size, out uint result)
		{
			Byte value = 0;
			result = 0;

			if (end <= start || size == 0)
			{
				Console.WriteLine("Invalid NAND range for checksum: start=0x{0:X8} end=0x{1:X8} size=0x{2:X8}", start, end, size);
				return ErrorCode.CODE_FAIL;
			}

			mTxBuffer[0] = DM_CHKSM;

			// Start page
			start = NAND_GetPageAddress(start);
			mTxBuffer[1] = (byte)((start) & 0xFF);
			mTxBuffer[2] = (byte)((start >> 8) & 0xFF);
			mTxBuffer[3] = (byte)((start >> 16) & 0xFF);
			mTxBuffer[4] = (byte)((start >> 24) & 0xFF);

			// End page
			end = NAND_GetPageAddress(end);
			mTxBuffer[5] = (byte)((end) & 0xFF);
			mTxBuffer[6] = (byte)((end >> 8) & 0xFF);
			mTxBuffer[7] = (byte)((end >> 16) & 0xFF);
			mTxBuffer[8] = (byte)((end >> 24) & 0xFF);

			// Size in page
			size = NAND_GetSizeInPage(size);
			mTxBuffer[9] = (byte)((size) & 0xFF);
			mTxBuffer[10] = (byte)((size >> 8) & 0xFF);
			mTxBuffer[11] = (byte)((size >> 16) & 0xFF);
			mTxBuffer[12] = (byte)((size >> 24) & 0xFF);
			mSerialPort.DiscardInBuffer();
			mSerialPort.DiscardOutBuffer();
			WriteBuffer(mTxBuffer, 13);
			uint timeout = Math.Max(size * 10, Timeout_Default + 4900); // + 5 sec
			int retVal = ReadByte(ref value, timeout);
			if (retVal == ErrorCode.CODE_OK)
			{
				if (value == DM_CHKSM)
				{
					retVal = ReadBuffer(ref mRxBuffer, 0, 4);
					if (retVal == ErrorCode.CODE_OK)
					{
						result = (uint)(mRxBuffer[0] + (mRxBuffer[1] << 8) + (mRxBuffer[2] << 16) + (mRxBuffer[3] << 24));
					}
				}
				else if (value == ERR)
				{
					retVal = ReadByte(ref value, 10); // Status
					if (retVal == ErrorCode.CODE_OK)
					{
						retVal = value;
						Console.WriteLine("NAND checksum error: {0}", retVal);
					}
					else
					{
						// No status: FW not support error code
						Console.WriteLine("NAND checksum error: no ERR payload {0}", retVal);
					}
				}
				else
				{
					retVal = ErrorCode.CODE_RESP_OP_ERR;
				}
			}

			return retVal;
		}

		/*
		* 1 page: address, size=1
		* 2 pages: address, size = 2
		* n pages: address, size = n
		*/
		public int NAND_ReadFlash(uint address, uint size, string file)
		{
			int retVal = ErrorCode.CODE_FAIL;

			uint page = NAND_GetPageAddress(address); // Aligned to page boundary
			using (BinaryWriter rxfile = new BinaryWriter(File.Open(file, FileMode.Create)))
			{
				try
				{
					for (uint i = 0; i < size; i++, page++)
					{
						retVal = NAND_ReadFlashPage(ref mRxBuffer, page);
						if (retVal == ErrorCode.CODE_OK)
						{
							rxfile.Write(mRxBuffer, 0, (int)mDeviceInfo.FlashPageSize);
						}
						else if (retVal == ErrorCode.CODE_FLASH_WARN_BAD_BLOCK)
						{
							Console.WriteLine("Read NAND flash page address = {0: X6} warning: bad block", page);
							retVal = ErrorCode.CODE_OK; // continue
						}
						else
						{
							Console.WriteLine("Read NAND flash page address = {0: X6} error: {1}", page, retVal);
							break;
						}
					}
				}
				catch (Exception e)
				{
					retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
					Console.WriteLine("Read NAND flash page address = {0: X6} exception: {1}", page, e.Message);
				}
				finally
				{
					rxfile.Close();
				}
			}
			return retVal;
		}
	}
}
