using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace ImageTool
{
	public class XModem
	{
		/*
		 * Host-loader packet format over UART (NOR flash, 1KB page):
		 *
		 *                              STX packet
		 * -------------------------------------------------------------------------
		 * STX    | PacketNo | ~PacketNo | Addr           | Data       | Checksum
		 * 1 byte | 1 byte   | 1 byte    | 4 byte (LE)    | 1024 byte  | 1 byte
		 *
		 * Addr: absolute address to store the page (RAM or flash, as given)
		 * Data: page data, padded with 0xFF up to 1024 bytes
		 * Checksum: byte sum of Addr and Data (1028 bytes)
		 *
		 * Response: ACK (0x06) -> next packet number
		 *           NAK (0x15) -> resend the same packet
		 *
		 * Note: the loader sends stray NAK (0x15) "ready" bytes while it is idle,
		 *       so a NAK is not always the answer to the last request.
		 *
		 * Other requests (flash address = address - 0x08000000, 4 byte LE for
		 * large capacity flash, 3 byte LE otherwise):
		 *   XM_ERASE : [0x17][addr][count of 4KB, 4 byte LE]  -> ACK / ERR + code
		 *   XM_READ  : [0x20][addr]                           -> [0x20][1024 byte][sum 1 byte] / ERR + code
		 *   XM_RXSTS : [0x21][cmd][len]                       -> [0x21][len byte] / ERR + code
		 *   XM_TXSTS : [0x26][cmd][len][len byte]             -> ACK / ERR + code
		 *   XM_CHKSM : [0x27][addr][length, 4 byte LE]        -> [0x27][checksum, 4 byte LE] / ERR + code
		 *   EOT      : [0x04]                                 -> ACK
		 */
		private const byte STX = 0x02; // Host-loader start of page packet
		private const byte EOT = 0x04; // Host-loader end of transmission
		private const byte ACK = 0x06; // Host-loader acknowledge
		private const byte NAK = 0x15; // Host-loader not acknowledge / loader ready

		/*
		 * Host-loader opcode for NOR flash operation
		 */
		private const byte XM_ERASE = 0x17; // Erase NOR flash
		private const byte XM_READ = 0x20; // Read NOR flash
		private const byte XM_RXSTS = 0x21; // Read NOR flash status register
		private const byte XM_TXSTS = 0x26; // Write NOR flash status register
		private const byte XM_CHKSM = 0x27; // Checksum NOR flash address range
		private const byte ERR = 0x80; // Host-loader error code

		// Host resend count when request fail at protocol level (timeout/unexpected response/bad checksum...)
		private const int RequestRetryCnt = 6;

		// Host resend count for EOT
		private const int EotRetryCnt = 3;

		/*
		 * Packet configuration
		 */
		private const int PageSize = 1024; // 1KB
		private const int StxOffset_Opcode = 0;
		private const int StxOffset_PacketNo = 1;
		private const int StxOffset_PacketNoInv = 2;
		private const int StxOffset_Addr = 3;
		private const int StxOffset_Data = 7;
		private const int StxAddrLen = 4;
		private const int StxPacketLen = StxOffset_Data + PageSize + 1; // 1 + 1 + 1 + 4 + 1024 + 1
		private const byte StxPaddingByte = 0xFF;

		// Buffer size: STX packet is the largest request, read response is the largest response
		private const int BufferSize = StxPacketLen;

		/*
		 * Timeout limit configuration
		 * Timeout_Handshake    : wait for the loader ready NAK
		 * Timeout_Default      : response of short request (status register, EOT)
		 * Timeout_Page         : response of one page (STX, XM_READ), plus the wire time of the page
		 * Timeout_Checksum     : response of XM_CHKSM, plus Timeout_ChecksumPerKB for each KB
		 * Timeout_Erase        : response of XM_ERASE, plus Timeout_ErasePer4KB for each 4KB
		 * Timeout_NakGrace     : wait for an ACK after a NAK, plus the wire time of the page
		 */
		private const int Timeout_Handshake = 3000; //ms
		private const int Timeout_Default = 1000; //ms
		private const int Timeout_Page = 1000; //ms
		private const int Timeout_Checksum = 5000; //ms
		private const int Timeout_ChecksumPerKB = 5; //ms
		private const int Timeout_Erase = 5000; //ms
		private const int Timeout_ErasePer4KB = 200; //ms
		private const int Timeout_NakGrace = 100; //ms
		private const int Timeout_ErrCode = 100; //ms

		private const uint FLASH_BASE_ADDR = 0x08000000;

		// Serial port
		private SerialPort mSerialPort;

		// RX/TX buffer
		private byte[] mRxBuffer = new byte[BufferSize];
		private byte[] mTxBuffer = new byte[BufferSize];

		// STX packet number, start from 1
		private byte mStxPacketNo = 0x01;

		// Loader baud rate of the device profile
		private int mInitBaud = 115200;

		// Baud rate selected in window
		public int baudrate;

		// Erase operation selected in window
		public bool eraseflash;

		public XModem(SerialPort port)
		{
			mSerialPort = port;
		}

		/*
		 * Set loader baud rate
		 */
		public void SetInitBaud(int baud)
		{
			mInitBaud = baud;
		}

		/*
		 * Restart packet number from 1
		 */
		public void XModemReset()
		{
			mStxPacketNo = 0x01;
		}

		/*
		 * Wait for the loader ready NAK
		 * Return: true if NAK received
		 */
		public bool Handshake()
		{
			Stopwatch sw = Stopwatch.StartNew();
			byte ch = 0;

			while (sw.ElapsedMilliseconds < Timeout_Handshake)
			{
				int remain = Timeout_Handshake - (int)sw.ElapsedMilliseconds;
				if (ReadByte(ref ch, remain > 0 ? remain : 1) != ErrorCode.CODE_OK)
					break;
				if (ch == NAK)
				{
					Console.WriteLine("XModem handshake OK");
					return true;
				}
			}
			Console.WriteLine("XModem handshake timeout");
			return false;
		}

		/*
		 * Send one page (1KB) in STX packet
		 * stx1KB: 1KB STX packet, the loader's page size
		 * Return: >= 0 OK
		 *         < 0  Error
		 */
		public int startTrans(byte[] data, int length, bool stx1KB, uint address)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte checksum = 0;
			byte value = 0;

			// Send packet - STX
			mTxBuffer[StxOffset_Opcode] = STX;
			mTxBuffer[StxOffset_PacketNo] = mStxPacketNo;
			mTxBuffer[StxOffset_PacketNoInv] = (byte)(~mStxPacketNo); // negative of packet number
			mTxBuffer[StxOffset_Addr + 0] = (byte)(address & 0xFF);
			mTxBuffer[StxOffset_Addr + 1] = (byte)((address >> 8) & 0xFF);
			mTxBuffer[StxOffset_Addr + 2] = (byte)((address >> 16) & 0xFF);
			mTxBuffer[StxOffset_Addr + 3] = (byte)((address >> 24) & 0xFF);
			mTxBuffer = SysUtils.Memset(mTxBuffer, StxOffset_Data, StxPaddingByte, PageSize);
			Array.Copy(data, 0, mTxBuffer, StxOffset_Data, length);

			// Calculate checksum: address + data
			for (int i = StxOffset_Addr; i < StxOffset_Data + PageSize; i++)
			{
				checksum += mTxBuffer[i];
			}
			mTxBuffer[StxOffset_Data + PageSize] = checksum;

			int timeout = Timeout_Page + WireTime(StxPacketLen);
			int grace = Timeout_NakGrace + WireTime(StxPacketLen);

			try
			{
				for (int i = 0; i < RequestRetryCnt; i++) //page retry 6 times
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, StxPacketLen);
					retVal = ReadByte(ref value, timeout);
					if (retVal != ErrorCode.CODE_OK)
					{
						Console.WriteLine("STX {0} addr=0x{1:X8} timeout", mStxPacketNo, address);
						retVal = ErrorCode.CODE_SERIAL_READ_TIMEOUT;
						continue; // Retry for timeout reason
					}

					if (value == NAK)
					{
						// May be a stray loader ready NAK sent before the packet arrived: the ACK of the packet may follow
						value = ReadAckAfterNak(grace);
						if (value != ACK)
						{
							Console.WriteLine("STX {0} addr=0x{1:X8} NAK", mStxPacketNo, address);
							retVal = ErrorCode.CODE_RESP_OP_NAK;
							continue; // Resend the same packet
						}
					}

					if (value == ACK)
					{
						// Next STX packet number
						mStxPacketNo++;
						retVal = ErrorCode.CODE_OK;
						break;
					}
					else if (value == ERR)
					{
						retVal = ReadErrorCode();
						if (retVal == ErrorCode.CODE_OK)
							retVal = ErrorCode.CODE_RESP_OP_ERR; // error without cause
						Console.WriteLine("STX {0} addr=0x{1:X8} error: {2}", mStxPacketNo, address, retVal);
						break; // error: stop retry
					}
					else
					{
						retVal = ErrorCode.CODE_RESP_OP_ERR;
						Console.WriteLine("STX {0} addr=0x{1:X8} unexpected response {2}", mStxPacketNo, address, value);
						// Retry for unexpected response
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("STX {0} addr=0x{1:X8} exeption: {2}", mStxPacketNo, address, e.Message);
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
			}

			if (retVal != ErrorCode.CODE_OK)
			{
				Console.WriteLine("STX {0} addr=0x{1:X8} fail: {2}", mStxPacketNo, address, retVal);
				return -retVal;
			}
			return retVal;
		}

		/*
		 * Send EOT
		 * Return: >= 0 OK
		 *         < 0  Not acknowledged
		 */
		public int endTrans()
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte value = 0;

			try
			{
				for (int i = 0; i < EotRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteByte(EOT);
					retVal = ReadResponse(ref value, Timeout_Default);
					if (retVal == ErrorCode.CODE_OK)
					{
						if (value == ACK)
						{
							Console.WriteLine("EOT OK");
							return ErrorCode.CODE_OK;
						}
						Console.WriteLine("EOT unexpected response {0}", value);
						retVal = ErrorCode.CODE_RESP_OP_ERR;
					}
					else
					{
						Console.WriteLine("EOT no response: {0}", retVal);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("EOT error: " + e.Message);
				retVal = ErrorCode.CODE_SERIAL_WRITE_EXCEPTION;
			}
			return -retVal;
		}

		/*
		 * Erase NOR flash in 4KB sectors
		 * Return: true if erase done
		 */
		public bool EraseFlash(uint address, uint countOf4KB, bool large)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte value = 0;
			uint flashAddr = address - FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000
			int len = 0;

			mTxBuffer[len++] = XM_ERASE;
			len = PutFlashAddress(mTxBuffer, len, flashAddr, large);
			mTxBuffer[len++] = (byte)((countOf4KB) & 0xFF);
			mTxBuffer[len++] = (byte)((countOf4KB >> 8) & 0xFF);
			mTxBuffer[len++] = (byte)((countOf4KB >> 16) & 0xFF);
			mTxBuffer[len++] = (byte)((countOf4KB >> 24) & 0xFF);

			int timeout = (int)Math.Min(Timeout_Erase + (long)countOf4KB * Timeout_ErasePer4KB, int.MaxValue);

			try
			{
				mSerialPort.DiscardInBuffer();
				mSerialPort.DiscardOutBuffer();
				WriteBuffer(mTxBuffer, len);
				retVal = ReadResponse(ref value, timeout);
				if (retVal == ErrorCode.CODE_OK)
				{
					if (value == ACK)
					{
						// Operation finished
						Console.WriteLine("XM_ERASE addr=0x{0:X8} count={1} OK", address, countOf4KB);
						return true;
					}
					else if (value == ERR)
					{
						retVal = ReadErrorCode();
						Console.WriteLine("XM_ERASE addr=0x{0:X8} count={1} fail: {2}", address, countOf4KB, retVal);
					}
					else
					{
						retVal = ErrorCode.CODE_RESP_OP_ERR;
						Console.WriteLine("XM_ERASE addr=0x{0:X8} count={1} unexpected response {2}", address, countOf4KB, value);
					}
				}
				else
				{
					Console.WriteLine("XM_ERASE addr=0x{0:X8} count={1} no response: {2}", address, countOf4KB, retVal);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("XM_ERASE addr=0x{0:X8} count={1} exeption: {2}", address, countOf4KB, e.Message);
			}
			return false;
		}

		/*
		 * Read one 1KB page of NOR flash to mRxBuffer[0..1023]
		 * Return: 0   : OK
		 *         Err : Error
		 */
		private int ReadFlashPage(uint address, bool large)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte value = 0;
			uint flashAddr = address - FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000
			int len = 0;
			byte[] request = new byte[5];

			request[len++] = XM_READ;
			len = PutFlashAddress(request, len, flashAddr, large);

			int timeout = Timeout_Page + WireTime(PageSize + 2);

			for (int i = 0; i < RequestRetryCnt; i++)
			{
				mSerialPort.DiscardInBuffer();
				mSerialPort.DiscardOutBuffer();
				WriteBuffer(request, len);
				retVal = ReadResponse(ref value, timeout);
				if (retVal != ErrorCode.CODE_OK)
				{
					Console.WriteLine("XM_READ addr=0x{0:X8} no response: {1}", address, retVal);
					continue; // Retry for timeout
				}

				if (value == XM_READ)
				{
					retVal = ReadBuffer(mRxBuffer, 0, PageSize + 1, timeout); // data + 1 byte: checksum
					if (retVal == ErrorCode.CODE_OK)
					{
						retVal = UBurn.VerifyChecksum(mRxBuffer, 0, PageSize);
						if (retVal == ErrorCode.CODE_OK)
						{
							break;
						}
						Console.WriteLine("XM_READ addr=0x{0:X8} checksum error", address);
					}
					else
					{
						Console.WriteLine("XM_READ addr=0x{0:X8} data error: {1}", address, retVal);
					}
					// Retry for bad page
				}
				else if (value == ERR)
				{
					retVal = ReadErrorCode();
					Console.WriteLine("XM_READ addr=0x{0:X8} fail: {1}", address, retVal);
					break; // error: stop retry
				}
				else
				{
					retVal = ErrorCode.CODE_RESP_OP_ERR;
					Console.WriteLine("XM_READ addr=0x{0:X8} unexpected response {1}", address, value);
					// Retry for unexpected response
				}
			}
			return retVal;
		}

		/*
		 * Read NOR flash in 1KB pages to file
		 * Return: true if all pages read
		 */
		public bool ReadFlash(uint address, uint sizeKB, string file, bool large)
		{
			int retVal = ErrorCode.CODE_OK;
			uint page = address;

			try
			{
				using (BinaryWriter rxfile = new BinaryWriter(File.Open(file, FileMode.Create)))
				{
					for (uint i = 0; i < sizeKB; i++, page += PageSize) // each 1024 bytes
					{
						retVal = ReadFlashPage(page, large);
						if (retVal != ErrorCode.CODE_OK)
						{
							Console.WriteLine("Read NOR flash address = 0x{0:X8} error: {1}", page, retVal);
							break;
						}
						rxfile.Write(mRxBuffer, 0, PageSize);
					}
				}
			}
			catch (Exception e)
			{
				retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
				Console.WriteLine("Read NOR flash address = 0x{0:X8} exception: {1}", page, e.Message);
			}

			return (retVal == ErrorCode.CODE_OK);
		}

		/*
		 * Checksum of NOR flash address range, sum of 32 bits little endian words
		 * (the last 1~3 bytes as a short word)
		 * Return: checksum, 0 on failure
		 */
		public uint Checksum(uint address, uint length, bool large)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte value = 0;
			uint result = 0;
			uint flashAddr = address - FLASH_BASE_ADDR; // Output address = Base Address in SDK config file - 0x08000000
			int len = 0;

			mTxBuffer[len++] = XM_CHKSM;
			len = PutFlashAddress(mTxBuffer, len, flashAddr, large);
			mTxBuffer[len++] = (byte)((length) & 0xFF);
			mTxBuffer[len++] = (byte)((length >> 8) & 0xFF);
			mTxBuffer[len++] = (byte)((length >> 16) & 0xFF);
			mTxBuffer[len++] = (byte)((length >> 24) & 0xFF);

			int timeout = (int)Math.Min(Timeout_Checksum + (long)(length / PageSize + 1) * Timeout_ChecksumPerKB, int.MaxValue);

			try
			{
				for (int i = 0; i < 3; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, len);
					retVal = ReadResponse(ref value, timeout);
					if (retVal != ErrorCode.CODE_OK)
					{
						Console.WriteLine("XM_CHKSM addr=0x{0:X8} len={1} no response: {2}", address, length, retVal);
						continue; // Retry for timeout
					}

					if (value == XM_CHKSM)
					{
						retVal = ReadBuffer(mRxBuffer, 0, 4, Timeout_Default);
						if (retVal == ErrorCode.CODE_OK)
						{
							result = (uint)(mRxBuffer[0] | (mRxBuffer[1] << 8) | (mRxBuffer[2] << 16) | (mRxBuffer[3] << 24));
							Console.WriteLine("XM_CHKSM addr=0x{0:X8} len={1} checksum=0x{2:X8}", address, length, result);
							return result;
						}
						Console.WriteLine("XM_CHKSM addr=0x{0:X8} len={1} data error: {2}", address, length, retVal);
					}
					else if (value == ERR)
					{
						retVal = ReadErrorCode();
						Console.WriteLine("XM_CHKSM addr=0x{0:X8} len={1} fail: {2}", address, length, retVal);
						break; // error: stop retry
					}
					else
					{
						retVal = ErrorCode.CODE_RESP_OP_ERR;
						Console.WriteLine("XM_CHKSM addr=0x{0:X8} len={1} unexpected response {2}", address, length, value);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("XM_CHKSM addr=0x{0:X8} len={1} exeption: {2}", address, length, e.Message);
			}
			return 0;
		}

		/*
		 * Read NOR flash status register
		 * Return: > 0 OK, value = first byte of the register
		 *         0   Fail
		 */
		public int ReadStatusRegister(ref byte value, byte cmd, byte len)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte resp = 0;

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
					retVal = ReadResponse(ref resp, Timeout_Default);
					if (retVal != ErrorCode.CODE_OK)
					{
						Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} no response: {2}", cmd, len, retVal);
						continue; // Retry for timeout
					}

					if (resp == XM_RXSTS)
					{
						retVal = ReadBuffer(mRxBuffer, 0, len, Timeout_Default);
						if (retVal == ErrorCode.CODE_OK)
						{
							if (len > 0)
								value = mRxBuffer[0];
							Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} value={2:X2}", cmd, len, value);
							return 1;
						}
						Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} data error: {2}", cmd, len, retVal);
					}
					else if (resp == ERR)
					{
						retVal = ReadErrorCode();
						Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} fail: {2}", cmd, len, retVal);
						break; // error: stop retry
					}
					else
					{
						retVal = ErrorCode.CODE_RESP_OP_DATA;
						Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} fail: got unexpected response opcode {2}", cmd, len, resp);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("XM_RXSTS cmd={0:X2} len={1} exeption: {2}", cmd, len, e.Message);
			}
			return 0;
		}

		/*
		 * Write NOR flash status register
		 * Return: > 0 OK
		 *         0   Fail
		 */
		public int WriteStatusRegister(byte cmd, byte len, byte[] values)
		{
			int retVal = ErrorCode.CODE_FAIL;
			byte resp = 0;

			mTxBuffer[0] = XM_TXSTS;
			mTxBuffer[1] = cmd;
			mTxBuffer[2] = len;
			if (len > 0)
				Array.Copy(values, 0, mTxBuffer, 3, len);
			try
			{
				for (int i = 0; i < RequestRetryCnt; i++)
				{
					mSerialPort.DiscardInBuffer();
					mSerialPort.DiscardOutBuffer();
					WriteBuffer(mTxBuffer, 3 + len);
					retVal = ReadResponse(ref resp, Timeout_Default);
					if (retVal != ErrorCode.CODE_OK)
					{
						Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} no response: {2}", cmd, len, retVal);
						continue; // Retry for timeout
					}

					if (resp == ACK)
					{
						Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} OK", cmd, len);
						return 1;
					}
					else if (resp == ERR)
					{
						retVal = ReadErrorCode();
						Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} fail: {2}", cmd, len, retVal);
						break; // error: stop retry
					}
					else
					{
						retVal = ErrorCode.CODE_RESP_OP_ERR;
						Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} fail: got unexpected response opcode {2}", cmd, len, resp);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("XM_TXSTS cmd={0:X2} len={1} exeption: {2}", cmd, len, e.Message);
			}
			return 0;
		}

		/*
		 * Put flash address: 4 bytes LE for large capacity flash, 3 bytes LE otherwise
		 * Return: index after the address
		 */
		private static int PutFlashAddress(byte[] buf, int index, uint address, bool large)
		{
			buf[index++] = (byte)((address) & 0xFF);
			buf[index++] = (byte)((address >> 8) & 0xFF);
			buf[index++] = (byte)((address >> 16) & 0xFF);
			if (large)
				buf[index++] = (byte)((address >> 24) & 0xFF);
			return index;
		}

		/*
		 * Wire time of bytes at current baud rate (10 bits per byte)
		 */
		private int WireTime(int bytes)
		{
			return (int)((long)bytes * 10 * 1000 / mSerialPort.BaudRate) + 1;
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
		private int ReadByte(ref byte ch, int timeoutInMilliseconds)
		{
			int retVal = ErrorCode.CODE_SERIAL_READ_TIMEOUT;
			Stopwatch sw = Stopwatch.StartNew();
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
							return ErrorCode.CODE_OK;
						}
					}
				}
				catch (Exception)
				{
					retVal = ErrorCode.CODE_SERIAL_READ_EXCEPTION;
				}
				Thread.Sleep(1); // sleep to release CPU
			} while (sw.ElapsedMilliseconds < timeoutInMilliseconds);

			return retVal;
		}

		/*
		 * Receive response opcode, skip stray loader ready NAK
		 * Return: indicate the operation status
		 *         0   : OK
		 *         Err : Error
		 */
		private int ReadResponse(ref byte ch, int timeoutInMilliseconds)
		{
			Stopwatch sw = Stopwatch.StartNew();
			int retVal;
			do
			{
				int remain = timeoutInMilliseconds - (int)sw.ElapsedMilliseconds;
				retVal = ReadByte(ref ch, remain > 0 ? remain : 1);
				if (retVal != ErrorCode.CODE_OK || ch != NAK)
					break;
			} while (sw.ElapsedMilliseconds < timeoutInMilliseconds);

			if (retVal == ErrorCode.CODE_OK && ch == NAK)
				retVal = ErrorCode.CODE_SERIAL_READ_TIMEOUT; // only stray NAK received
			return retVal;
		}

		/*
		 * Wait for the ACK of a STX packet after a NAK, skip further NAK
		 * Return: ACK, NAK (nothing else came) or the unexpected byte
		 */
		private byte ReadAckAfterNak(int timeoutInMilliseconds)
		{
			Stopwatch sw = Stopwatch.StartNew();
			byte ch = NAK;
			while (sw.ElapsedMilliseconds < timeoutInMilliseconds)
			{
				int remain = timeoutInMilliseconds - (int)sw.ElapsedMilliseconds;
				if (ReadByte(ref ch, remain > 0 ? remain : 1) != ErrorCode.CODE_OK)
					return NAK;
				if (ch != NAK)
					break;
			}
			return ch;
		}

		/*
		 * Receive error code after ERR
		 */
		private int ReadErrorCode()
		{
			byte value = 0;
			if (ReadByte(ref value, Timeout_ErrCode) == ErrorCode.CODE_OK)
				return value;
			return ErrorCode.CODE_RESP_OP_ERR; // no error code
		}

		/*
		 * Receive buffer data
		 * Return: indicate the operation status
		 *         0   : OK
		 *         Err : Error
		 */
		private int ReadBuffer(byte[] buf, int offset, int size, int timeoutInMilliseconds)
		{
			int len = 0;
			Stopwatch sw = Stopwatch.StartNew();
			try
			{
				while (len < size)
				{
					int n = mSerialPort.BytesToRead;
					if (n > 0)
					{
						len += mSerialPort.Read(buf, offset + len, Math.Min(n, size - len));
						continue;
					}
					if (sw.ElapsedMilliseconds >= timeoutInMilliseconds)
					{
						Console.WriteLine("Serial port read error: expected data size {0} got {1}", size, len);
						return ErrorCode.CODE_PROTOCOL_DATA_LENGTH;
					}
					Thread.Sleep(1); // sleep to release CPU
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Serial port read exeption: " + e.Message);
				return ErrorCode.CODE_SERIAL_READ_EXCEPTION;
			}
			return ErrorCode.CODE_OK;
		}
	}
}
