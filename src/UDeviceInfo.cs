/*
 * Holds the values reported by a device: its IDs, image type, command-set version, boot media type
 * and the flash geometry. Only FlashBlockSize is computed, and it is derived from the page fields.
 */
using System;

namespace ImageTool
{
	public class UDeviceInfo
	{
		public UInt16 DID  { get; set; }
		public UInt16 ImageType { get; set; }
		public UInt16 CmdSetVersion { get; set; }
		public PrivevioFlashType BootMediaType { get; set; }

		/* Flash Info */
		public byte FlashMID { get; set; }
		public UInt16 FlashDID { get; set; }
		public string FlashMFG { get; set; }
		public string FlashModel { get; set; }
		public UInt32 FlashPageSize { get; set; }
		public UInt16 FlashOobSize { get; set; }
		public UInt32 FlashPagesPerBlock { get; set; }
		public UInt32 FlashBlocksPerLun { get; set; }
		public byte FlashLunsPerTarget { get; set; }
		public UInt16 FlashMaxBadBlocksPerLun { get; set; }
		public byte FlashReqHostEccLevel { get; set; }
		public byte FlashTargets { get; set; }
		public UInt32 FlashCapacity { get; set; }
		public UInt32 FlashBlockSize
		{
			get {
				// Multiplies page size by pages per block, so 2048 × 64 = 131072. The OOB size is
				// not included, and the unsigned product wraps at 4 GiB.
				return FlashPageSize * FlashPagesPerBlock;
			}
		}
	}
}
