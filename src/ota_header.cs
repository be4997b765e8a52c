/*
 * Holds the fields of a 24-byte header and writes them through a BinaryWriter in a fixed order.
 * That order differs from the constructor's argument order.
 */
using System.IO;

namespace ImageTool
{
    public class ota_header
    {
        byte[] label;
        uint header_len;
        uint check_sum;
        uint image_len;
        uint offset;
        uint flash_addr;

        public ota_header(byte[] label, uint ilen, uint addr, uint sum)
        {
            this.label = label;
            this.image_len = ilen;
            this.flash_addr = addr;
            this.check_sum = sum;
            // 24 is a 4-byte label plus five 4-byte uint fields, which is what store_to_file
            // writes for a label of up to 4 bytes.
            this.header_len = 24;
        }

        public uint Image_len
        {
            get { return image_len; }
        }

        public uint Offset
        {
            // This is write-only and the constructor does not set it, so it is written as 0 unless
            // assigned first.
            set { offset = value; }
        }

        public uint Header_len
        {
            get { return header_len; }
        }

        public void store_to_file(BinaryWriter bw)
        {
            // Labels shorter than 4 bytes are padded with zeros, so a 3-byte label gets one zero.
            // The uints follow in little-endian byte order.
            int i = 4 - label.Length;
            bw.Write(label);
            while (i > 0)
            {
                bw.BaseStream.WriteByte(0);
                i--;
            }
            bw.Write(header_len);
            bw.Write(check_sum);
            bw.Write(image_len);
            bw.Write(offset);
            bw.Write(flash_addr);
        }

    }
}
