/*
 * Defines integer status codes in two ranges, device errors from base 0 and system errors from
 * base 0x100, and turns any code into display text. GetErrorText looks the code up in a static
 * dictionary built from these constants and appends the code in hex. Codes missing from the
 * dictionary get a generic text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImageTool
{
    public static class UErrno
    {
        /// <summary>
        /// The collection initializer builds this through Add calls, so two constants with the same
        /// value would throw when the class is first used. Every new code needs a unique value.
        /// </summary>
        static Dictionary<int, string> _ERR_NAME_DICT = new Dictionary<int, string>()
        {
            //Device Errors
            {UErrno.OK, "OK"},

            {UErrno.DEV_BUSY, "Device busy"},
            {UErrno.DEV_TIMEOUT, "Operation timeout"},
            {UErrno.DEV_PARAM, "Invalid parameter"},
            {UErrno.DEV_MEM, "Memory error"},
            {UErrno.DEV_HW, "Hardware error"},

            {UErrno.DEV_INIT, "Device init error"},
            {UErrno.DEV_PERM, "Operation not permitted"},
            {UErrno.DEV_PROTO, "Protocol error"},
            {UErrno.DEV_CHK, "Checksum error"},
            {UErrno.DEV_OVERRANGE, "Operation overrange"},
            {UErrno.DEV_NAND_BAD_BLOCK, "NAND bad block"},
            {UErrno.DEV_NAND_WORN_BLOCK, "NAND worn block"},
            {UErrno.DEV_NAND_WEAK_BLOCK, "NAND weak block"},
            {UErrno.DEV_NAND_BITFLIP_WARN, "NAND bitflip warning"},
            {UErrno.DEV_NAND_BITFLIP_ERROR, "NAND bitflip error"},
            {UErrno.DEV_NAND_BITFLIP_FATAL, "NAND bitflip fatal error"},

            {UErrno.DEV_UNKNOWN, "Unknown device error"},

            //System Errors
            {UErrno.SYS_TIMEOUT, "Operation timeout"},
            {UErrno.SYS_PARAM, "Invalid parameter"},
            {UErrno.SYS_HW, "I/O error"},
            {UErrno.SYS_NAK, "Device no response"},

            {UErrno.SYS_PERM, "Operation not permitted"},
            {UErrno.SYS_PROTO, "Protocol error"},
            {UErrno.SYS_CHK, "Checksum error"},
            {UErrno.SYS_OVERRANGE, "Operation overrange"},
            {UErrno.SYS_CANCEL, "Operation cancelled"},

            {UErrno.SYS_UNKNOWN, "Unknown system error"}
        };

        public static string GetErrorText(int errno)
        {
            string errortext;
            if(_ERR_NAME_DICT.Keys.Contains(errno))
                errortext = _ERR_NAME_DICT[errno];
            else
                errortext = "Unknown error";
            // Formats the result as text plus hex code. For example, 0x122 (SYS_PROTO) gives
            // Protocol error(0x122), 0x999 gives Unknown error(0x999), and -1 gives Unknown
            // error(0xFFFFFFFF).
            return string.Format("{0}(0x{1:X})", errortext, errno);
        }

        /// <summary>
        /// OK is 0 and so shares its value with the device base, which is why no error code uses
        /// offset 0.
        /// </summary>
        public const int OK = 0;
        //Device Errors
        private const int _DEV_ERR_BASE = 0x00000000;

        /// <summary>
        /// Device offsets stay below 0x100, so they never collide with the system codes.
        /// </summary>
        public const int DEV_BUSY = _DEV_ERR_BASE + 0x1;
        public const int DEV_TIMEOUT = _DEV_ERR_BASE + 0x2;
        public const int DEV_PARAM = _DEV_ERR_BASE + 0x3;
        public const int DEV_MEM = _DEV_ERR_BASE + 0x4;
        public const int DEV_HW = _DEV_ERR_BASE + 0x5;

        public const int DEV_INIT = _DEV_ERR_BASE + 0x20;
        public const int DEV_PERM = _DEV_ERR_BASE + 0x21;
        public const int DEV_PROTO = _DEV_ERR_BASE + 0x22;
        public const int DEV_CHK = _DEV_ERR_BASE + 0x23;
        public const int DEV_OVERRANGE = _DEV_ERR_BASE + 0x24;
        public const int DEV_NAND_BAD_BLOCK = _DEV_ERR_BASE + 0x25;
        public const int DEV_NAND_WORN_BLOCK = _DEV_ERR_BASE + 0x26;
        public const int DEV_NAND_BITFLIP_WARN = _DEV_ERR_BASE + 0x27;
        public const int DEV_NAND_BITFLIP_ERROR = _DEV_ERR_BASE + 0x28;
        public const int DEV_NAND_BITFLIP_FATAL = _DEV_ERR_BASE + 0x29;

        public const int DEV_NAND_WEAK_BLOCK = _DEV_ERR_BASE + 0x2A;

        /// <summary>
        /// Offset 0xEE is the catch-all in both ranges: 0xEE here and 0x1EE for SYS_UNKNOWN.
        /// </summary>
        public const int DEV_UNKNOWN = _DEV_ERR_BASE + 0xEE;

        //System Errors

        private const int _SYS_ERR_BASE = 0x00000100;

        /// <summary>
        /// System codes reuse device offsets; for example, timeout is 0x2 on the device side and
        /// 0x102 here.
        /// </summary>
        public const int SYS_TIMEOUT = _SYS_ERR_BASE + 0x2;
        public const int SYS_PARAM = _SYS_ERR_BASE + 0x3;
        public const int SYS_HW = _SYS_ERR_BASE + 0x5;
        public const int SYS_NAK = _SYS_ERR_BASE + 0x15;

        public const int SYS_PERM = _SYS_ERR_BASE + 0x21;
        public const int SYS_PROTO = _SYS_ERR_BASE + 0x22;
        public const int SYS_CHK = _SYS_ERR_BASE + 0x23;
        public const int SYS_OVERRANGE = _SYS_ERR_BASE + 0x24;
        public const int SYS_CANCEL = _SYS_ERR_BASE + 0x30;

        public const int SYS_UNKNOWN = _SYS_ERR_BASE + 0xEE;
    }
}
