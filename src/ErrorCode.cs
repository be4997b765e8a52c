/*
 * Gives protocol-level failure names to UErrno values, so several distinct failures share one
 * code.
 */
namespace ImageTool
{
	// UBurn's results reach UErrno.GetErrorText, so each code is the UErrno value of the same failure.
	public static class ErrorCode
	{
		public const int CODE_OK = UErrno.OK;
		public const int CODE_FAIL = UErrno.SYS_UNKNOWN;

		public const int CODE_SERIAL_READ_TIMEOUT = UErrno.SYS_TIMEOUT;
		/// <summary>
		/// A read failure, a read exception and a write exception all map to SYS_HW, so the code
		/// alone cannot tell them apart.
		/// </summary>
		public const int CODE_SERIAL_READ_FAIL = UErrno.SYS_HW;
		public const int CODE_SERIAL_READ_EXCEPTION = UErrno.SYS_HW;
		public const int CODE_SERIAL_WRITE_EXCEPTION = UErrno.SYS_HW;

		public const int CODE_PROTOCOL_DATA_CHECKSUM = UErrno.SYS_CHK;
		public const int CODE_PROTOCOL_DATA_LENGTH = UErrno.SYS_PROTO;
		public const int CODE_PROTOCOL_DATA_TYPE = UErrno.SYS_PROTO;

		/// <summary>
		/// Length, type, operation error and data errors all collapse into SYS_PROTO.
		/// </summary>
		public const int CODE_RESP_OP_ERR = UErrno.SYS_PROTO;
		public const int CODE_RESP_OP_DATA = UErrno.SYS_PROTO;
		public const int CODE_RESP_OP_NAK = UErrno.SYS_NAK;
		/// <summary>
		/// A failed handshake is reported the same way as a NAK.
		/// </summary>
		public const int CODE_RESP_HANDSHAKE_FL = UErrno.SYS_NAK;

		/// <summary>
		/// A single bad block and the plural bad-blocks error map to different UErrno values.
		/// </summary>
		public const int CODE_FLASH_WARN_BAD_BLOCK = UErrno.DEV_NAND_BAD_BLOCK;
		public const int CODE_FLASH_ERR_BAD_BLOCKS = UErrno.DEV_NAND_WORN_BLOCK;
	}
}
