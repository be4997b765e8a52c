/*
 * Defines constants for SPI flash: NAND manufacturer ID bytes, command opcodes, register
 * addresses, and block-protection bit masks for NAND and NOR parts.
 */
namespace ImageTool
{
    public class FlashUtils
    {
        //SPI-NAND Flash Manufacture ID
        public const byte NAND_MFG_DOSILICON = 0xE5;
        public const byte NAND_MFG_GIGADEVICE = 0xC8;
        public const byte NAND_MFG_MACRONIX = 0xC2;
        public const byte NAND_MFG_MICRON = 0x2C;
        public const byte NAND_MFG_WINBOND = 0xEF;

        public const byte NAND_CMD_GET_FEATURES = 0x0F;
        public const byte NAND_CMD_SET_FEATURES = 0x1F;
        public const byte NAND_REG_PROTECTION = 0xA0;
        public const byte NAND_REG_FEATURE = 0xB0;
        public const byte NAND_REG_STATUS = 0xC0;
        /// <summary>
        /// ANDing a register value with a mask keeps only the protection bits; for example, 0x7C
        /// &amp; 0x38 = 0x38, while 0x7C &amp; 0x78 = 0x78.
        /// </summary>
        public const byte NAND_REG_PROTECTION_BP_MASK = 0x38; //bit 5, 4, 3
        public const byte NAND_REG_PROTECTION_BP_MASK_WINBOND_MICRON = 0x78;//bit 6, 5, 4, 3

        public const byte NOR_CMD_READ_STATUS_REGISTER1 = 0x05;
        public const byte NOR_CMD_WRITE_STATUS_REGISTER1 = 0x01;
        public const byte NOR_STATUS_REGISTER1_BP_MASK = 0x3C; //bit 5, 4, 3, 2
    }
}
