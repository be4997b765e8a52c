#!/usr/bin/env python3
"""
A stand-in for the board: its boot ROM, its log console and the flash loader it runs. It is a
device that is not rebuilt here, so this program plays it over a pseudo-terminal for tests and
manual runs. Python 3 standard library only.

It speaks the download protocol the program's UBurn (USB) and XModem (UART) classes use and
keeps a real flash in memory: an 8 MB NOR (4 KB sectors, status registers 1..3) or a 16 MB SPI
NAND (2 KB pages + 64 B OOB, 64 pages per block, 128 blocks, get/set-feature registers, bad-block
marks in the OOB). Programming only clears bits, erasing sets them back, and every reply is
computed from that flash and those registers.

  python3 device.py COM7 [--dir DIR] [--mode usb|uart] [--flash nor|nand] [--protect HEX]
                         [--bad N,N] [--weak N,N] [--fail-block N] [--fail-page N]
                         [--addr-bytes 3|4] [--mid HEX] [--split N] [--dump FILE]

The port is published as DIR/COM7 (a symlink to the pty slave) and DIR/COM7.pnp (the PnP device
ID the port reports); both are removed on SIGTERM/SIGINT. A log of each request goes to stderr.
"""
import argparse, errno, os, select, signal, struct, sys, termios, time, tty

FLASH_BASE = 0x08000000
STX, EOT, BAUDSET, ACK, NAK, ESC = 0x02, 0x04, 0x05, 0x06, 0x15, 0x1B
XM_ERASE, XM_READ, XM_RXSTS, XM_TXSTS, XM_CHKSM = 0x17, 0x20, 0x21, 0x26, 0x27
ERR, QUERY, NEXTOP = 0x80, 0x81, 0x82
DM_ERASE, DM_READ, DM_CHKBAD, DM_MKBAD, DM_RXSTS = 0x83, 0x84, 0x85, 0x86, 0x87
DM_TXSTS, DM_CHKSM, DM_CHKBLK, DM_CHKPAGE = 0x88, 0x89, 0x8A, 0x8B
# Device error codes (UErrno.cs)
DEV_PARAM, DEV_PERM, DEV_OVERRANGE = 0x03, 0x21, 0x24
DEV_NAND_BAD_BLOCK, DEV_NAND_WORN_BLOCK, DEV_NAND_BITFLIP_WARN = 0x25, 0x26, 0x27
CFG_ERASE_MASK, CFG_ERASE_AT_WRITE = 0x0C, 0x04
PNP_USB = "USB\\VID_0BDA&PID_8730\\0001"    # the board's own USB download port
PNP_UART = "USB\\VID_10C4&PID_EA60\\0001"   # a USB-UART bridge in front of the log UART
ROM_PAGE = {"usb": 2048, "uart": 1024}      # STX payload the ROM takes (flash loader into RAM)


def log(msg):
    print("device: " + msg, file=sys.stderr, flush=True)


def checksum32(data):
    """ImageTool.CalculateChecksum: sum of LE uint32 words, 1-3 trailing bytes shifted in."""
    n = len(data) // 4
    s = sum(struct.unpack_from("<%dI" % n, data)) if n else 0
    for i, b in enumerate(data[n * 4:]):
        s += b << (8 * i)
    return s & 0xFFFFFFFF


def le32(b, off=0):
    return struct.unpack_from("<I", b, off)[0]


class FlashError(Exception):
    def __init__(self, code, why):
        super().__init__(why)
        self.code = code


class NorFlash:
    kind, media, page_size, sector, size = "nor", 0, 1024, 4096, 8 << 20
    RD = {0x05: 0, 0x35: 1, 0x15: 2}        # read status register 1/2/3
    WR = {0x01: 0, 0x31: 1, 0x11: 2}        # write status register 1(/2), 2, 3
    WMASK = (0xFC, 0x7F, 0xFF)              # SR1 BUSY/WEL and SR2 SUS are read-only

    def __init__(self, protect):
        self.data = bytearray(b"\xff") * self.size
        self.sr = [protect & 0xFC, 0x02, 0x60]
        self.erased = set()                 # sectors erased by erase-at-write this session

    def protected(self):
        return self.sr[0] & 0x3C != 0       # BP bits set: the whole flash is protected

    def query(self):
        return dict(mid=0xEF, did=0x4017, mfg="WINBOND", model="STANDIN-NOR-64M", page=self.page_size,
                    oob=0, ppb=self.sector // self.page_size, blocks=self.size // self.sector, maxbad=0)

    def _range(self, off, n):
        if off < 0 or n < 0 or off + n > self.size:
            raise FlashError(DEV_OVERRANGE, "0x%X+0x%X beyond 0x%X" % (off, n, self.size))

    def _writable(self):
        if self.protected():
            raise FlashError(DEV_PERM, "block protection SR1=0x%02X" % self.sr[0])

    def erase(self, off, sectors):
        first = off // self.sector
        self._range(first * self.sector, sectors * self.sector)
        self._writable()
        for s in range(first, first + sectors):
            self.data[s * self.sector:(s + 1) * self.sector] = b"\xff" * self.sector

    def program(self, off, data, cfg):
        self._range(off, len(data))
        self._writable()
        if cfg & CFG_ERASE_MASK == CFG_ERASE_AT_WRITE:
            for s in range(off // self.sector, (off + len(data) - 1) // self.sector + 1):
                if s not in self.erased:
                    self.erased.add(s)
                    self.erase(s * self.sector, 1)
        for i, b in enumerate(data):        # programming only clears bits
            self.data[off + i] &= b

    def read(self, off, n):
        self._range(off, n)
        return bytes(self.data[off:off + n])

    def checksum(self, off, n):
        self._range(off, n)
        return checksum32(self.data[off:off + n])

    def read_sr(self, cmd, n):
        i = self.RD.get(cmd)
        if i is None or n < 1 or i + n > 3:
            raise FlashError(DEV_PARAM, "read SR cmd 0x%02X len %d" % (cmd, n))
        return bytes(self.sr[i:i + n])

    def write_sr(self, cmd, vals):
        i = self.WR.get(cmd)
        if i is None or not vals or i + len(vals) > 3:
            raise FlashError(DEV_PARAM, "write SR cmd 0x%02X len %d" % (cmd, len(vals)))
        for k, v in enumerate(vals):
            m = self.WMASK[i + k]
            self.sr[i + k] = (self.sr[i + k] & ~m & 0xFF) | (v & m)


class NandFlash:
    kind, media, page_size, oob, ppb, blocks = "nand", 1, 2048, 64, 64, 128
    MAKERS = {0xC8: "GIGADEVICE", 0xEF: "WINBOND", 0x2C: "MICRON", 0xC2: "MACRONIX",
              0xE5: "DOSILICON"}

    def __init__(self, protect, mid, bad, weak, fail, fail_page):
        self.pages = self.ppb * self.blocks
        self.data = bytearray(b"\xff") * (self.pages * self.page_size)
        self.spare = bytearray(b"\xff") * (self.pages * self.oob)
        self.mid, self.weak, self.fail_once, self.fail_page = mid, set(weak), set(fail), fail_page
        self.bp_mask = 0x78 if mid in (0xEF, 0x2C) else 0x38
        self.regs = {0xA0: protect & 0xFE, 0xB0: 0x10}      # protection, feature (ECC_EN)
        if mid in (0xE5, 0xC8, 0x2C):
            self.regs[0xD0] = 0x00                          # maker's extra register
        self.e_fail = self.p_fail = False
        self.ecc = 0                                        # ECC status of the last page read
        self.erased = set()
        for b in bad:
            self.spare[b * self.ppb * self.oob] = 0x00      # factory bad mark: OOB byte 0

    def query(self):
        return dict(mid=self.mid, did=0x0051, mfg=self.MAKERS.get(self.mid, "UNKNOWN"),
                    model="STANDIN-NAND-128M", page=self.page_size, oob=self.oob,
                    ppb=self.ppb, blocks=self.blocks, maxbad=3)

    @property
    def size(self):
        return len(self.data)

    def is_bad(self, blk):
        return self.spare[blk * self.ppb * self.oob] != 0xFF

    def page_status(self, page):
        """Bitflips the on-chip ECC reports for a page: WARN on every 16th page of a weak block."""
        return 1 if page // self.ppb in self.weak and page % 16 == 5 else 0

    def _block_of(self, page):
        if not 0 <= page < self.pages:
            raise FlashError(DEV_OVERRANGE, "page 0x%X beyond 0x%X" % (page, self.pages))
        return page // self.ppb

    def _writable(self):
        if self.regs[0xA0] & self.bp_mask:
            raise FlashError(DEV_PERM, "block protection A0=0x%02X" % self.regs[0xA0])

    def _good(self, blk):
        if self.is_bad(blk):
            raise FlashError(DEV_NAND_BAD_BLOCK, "block %d is bad" % blk)

    def erase_block(self, page, force):
        blk = self._block_of(page)
        self._writable()
        if not force:
            self._good(blk)
        ps, p0 = self.page_size, blk * self.ppb
        self.data[p0 * ps:(p0 + self.ppb) * ps] = b"\xff" * (self.ppb * ps)
        self.spare[p0 * self.oob:(p0 + self.ppb) * self.oob] = b"\xff" * (self.ppb * self.oob)
        self.e_fail = False
        return blk

    def program(self, page, data, cfg):
        blk = self._block_of(page)
        self._writable()
        self._good(blk)
        if blk in self.fail_once and page % self.ppb == self.fail_page:
            self.fail_once.discard(blk)
            self.spare[blk * self.ppb * self.oob] = 0x00    # worn out: becomes a bad block
            self.p_fail = True
            raise FlashError(DEV_NAND_WORN_BLOCK, "program fail in block %d, marked bad" % blk)
        if cfg & CFG_ERASE_MASK == CFG_ERASE_AT_WRITE and blk not in self.erased:
            self.erased.add(blk)
            self.erase_block(page, False)
        off = page * self.page_size
        for i, b in enumerate(data[:self.page_size]):
            self.data[off + i] &= b
        self.p_fail = False

    def read(self, page):
        self._good(self._block_of(page))
        self.ecc = self.page_status(page)
        off = page * self.page_size
        return bytes(self.data[off:off + self.page_size])

    def mark_bad(self, page):
        blk = self._block_of(page)
        self._writable()
        self.spare[blk * self.ppb * self.oob] = 0x00
        return blk

    def block_status(self, page):
        blk = self._block_of(page)
        if self.is_bad(blk):
            return DEV_NAND_BAD_BLOCK, bytes(16)
        bits = 0
        for i in range(self.ppb):
            bits |= self.page_status(blk * self.ppb + i) << (2 * i)
        return (DEV_NAND_BITFLIP_WARN if bits else 0), bits.to_bytes(16, "little")

    def checksum(self, start, end, count):
        """Sum of `count` pages from `start`, skipping bad blocks, never reaching `end`."""
        s, page, done = 0, start, 0
        while done < count:
            if page >= end or page >= self.pages:
                raise FlashError(DEV_OVERRANGE, "checksum ran past end page 0x%X" % end)
            if self.is_bad(page // self.ppb):
                page = (page // self.ppb + 1) * self.ppb
                continue
            off = page * self.page_size
            s += checksum32(self.data[off:off + self.page_size])
            page, done = page + 1, done + 1
        return s & 0xFFFFFFFF

    def get_feature(self, cmd, reg):
        if cmd != 0x0F:
            raise FlashError(DEV_PARAM, "read cmd 0x%02X not supported" % cmd)
        if reg == 0xC0:     # status: OIP, WEL never set here; E_FAIL, P_FAIL, ECCS computed
            return (self.e_fail << 2) | (self.p_fail << 3) | (self.ecc << 4)
        if reg == 0xF0 and self.mid == 0xC8:
            return self.ecc << 4                            # extended ECC status
        if reg not in self.regs:
            raise FlashError(DEV_PARAM, "no register 0x%02X on maker 0x%02X" % (reg, self.mid))
        return self.regs[reg]

    def set_feature(self, cmd, reg, val):
        if cmd != 0x1F:
            raise FlashError(DEV_PARAM, "write cmd 0x%02X not supported" % cmd)
        if reg in (0xC0, 0xF0):
            raise FlashError(DEV_PERM, "register 0x%02X is read-only" % reg)
        if reg not in self.regs:
            raise FlashError(DEV_PARAM, "no register 0x%02X on maker 0x%02X" % (reg, self.mid))
        self.regs[reg] = val & (0xFE if reg == 0xA0 else 0xFF)


class Port:
    """Master side of the pty. EIO means the program has the slave closed: wait, read again."""

    def __init__(self, master, slave_path, split=0):
        self.fd, self.path, self.split = master, slave_path, split
        self.buf, self.open, self.last_io = bytearray(), False, time.monotonic()
        os.set_blocking(master, False)

    def _fill(self, timeout):
        r, _, _ = select.select([self.fd], [], [], max(0.0, timeout))
        if not r:
            self.open = True                # no hang-up pending: someone holds the slave
            return
        try:
            data = os.read(self.fd, 65536)
        except BlockingIOError:
            return
        except OSError as e:
            if e.errno != errno.EIO:
                raise
            if self.open:
                self._closed()
            time.sleep(min(max(timeout, 0.0), 0.05))
            return
        self.open = True
        self.buf += data
        self.last_io = time.monotonic()

    def _closed(self):
        # Closing a COM port drops what it had not read yet; a pty keeps it, so flush it here.
        self.open = False
        self.buf.clear()
        self.last_io = 0.0                  # a board that waits signals again as soon as it is reopened
        try:
            fd = os.open(self.path, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
            termios.tcflush(fd, termios.TCIFLUSH)
            os.close(fd)
        except OSError:
            pass
        log("port closed by the program")

    def read(self, n, timeout):
        end = time.monotonic() + timeout
        while len(self.buf) < n:
            left = end - time.monotonic()
            if left <= 0:
                return None
            self._fill(left)
        out = bytes(self.buf[:n])
        del self.buf[:n]
        return out

    def drain(self, quiet=0.05):
        while self.read(1, quiet) is not None:
            pass

    def write(self, data):
        if self.split and len(data) > self.split:   # as a USB-serial bridge hands it on: in pieces
            for i in range(0, len(data), self.split):
                self.write(data[i:i + self.split])
                time.sleep(0.005)
            return
        view, end = memoryview(bytes(data)), time.monotonic() + 2.0
        while view and time.monotonic() < end:
            try:
                view = view[os.write(self.fd, view):]
            except BlockingIOError:
                select.select([], [self.fd], [], 0.05)
            except OSError as e:
                if e.errno != errno.EIO:
                    raise
                break
        self.last_io = time.monotonic()


class Board:
    def __init__(self, port, flash, mode, addr_bytes):
        self.port, self.flash, self.mode, self.addr_bytes = port, flash, mode, addr_bytes
        self.cfg, self.line, self.ewords = 0, bytearray(), {}
        self.enter("console" if mode == "uart" else "rom")

    def enter(self, state):
        self.state = state
        self.last_no, self.last_pkt, self.last_reply = 0, None, None
        self.in_seq, self.ram = False, {}
        self.flash.erased.clear()
        log("state: " + {"console": "log console", "rom": "ROM download mode",
                         "loader": "flash loader running"}[state])

    # ---- helpers
    def reply(self, *parts):
        self.port.write(b"".join(bytes([p]) if isinstance(p, int) else p for p in parts))

    def args(self, n, what):
        b = self.port.read(n, 1.0)
        if b is None:
            log("%s: truncated request" % what)
        return b

    def nak_unknown(self, op):
        self.port.drain()
        log("unexpected byte 0x%02X in %s state -> NAK" % (op, self.state))
        self.reply(NAK)

    # ---- main loop
    def run(self):
        while True:
            b = self.port.read(1, 0.05)
            if b is None:
                self.idle()
            elif self.state == "console":
                self.console(b[0])
            else:
                self.request(b[0])

    def idle(self):
        """UART: the ROM sends NAK (0x15) every ~100 ms while it waits, the loader every ~200 ms."""
        if self.mode != "uart" or self.state == "console" or not self.port.open:
            return
        wait = 1.0 if self.in_seq else (0.1 if self.state == "rom" else 0.2)
        if time.monotonic() - self.port.last_io >= wait:
            self.port.write(bytes([NAK]))

    def console(self, b):
        if b == ESC:
            log("console: ESC")
            self.line.clear()
        elif b in (0x0D, 0x0A):
            text, self.line = self.line.decode("ascii", "replace").strip(), bytearray()
            words = text.split()
            if not words:
                return
            if words[0].upper() == "EW" and len(words) == 3:
                try:
                    self.ewords[int(words[1], 0)] = int(words[2], 0)
                    log("console: EW %s %s" % (words[1], words[2]))
                except ValueError:
                    log("console: bad EW line %r" % text)
            elif words == ["reboot", "uartburn"]:
                log("console: reboot uartburn")
                self.enter("rom")
            else:
                log("console: %r (ignored)" % text)
        elif len(self.line) < 256:
            self.line.append(b)

    def request(self, op):
        rom = self.state == "rom"
        if rom and op in (0x0A, 0x0D):
            return                          # rest of the console line that rebooted the board
        if op == BAUDSET:
            self.args(1, "BAUDSET")
            log("BAUDSET -> %s" % ("ACK" if rom else "NAK (loader already running)"))
            self.reply(ACK if rom else NAK)
            if rom:
                self.last_no, self.last_pkt = 0, None
        elif op == STX:
            self.stx()
        elif op == EOT:
            self.eot()
        elif op == ESC:
            if self.mode == "uart" and not rom:
                log("ESC: reset, back to the log console")
                self.enter("console")
            else:
                log("ESC (cancel) -> ACK")
                self.last_no, self.last_pkt, self.in_seq = 0, None, False
                self.reply(ACK)
        elif rom:
            self.nak_unknown(op)
        elif op == QUERY:
            self.query()
        elif op == NEXTOP:
            self.nextop()
        elif op in (XM_ERASE, XM_READ, XM_RXSTS, XM_TXSTS, XM_CHKSM):
            self.nor_request(op)
        elif DM_ERASE <= op <= DM_CHKPAGE:
            self.nand_request(op)
        else:
            self.nak_unknown(op)

    # ---- STX / EOT
    def stx(self):
        size = ROM_PAGE[self.mode] if self.state == "rom" else (
            self.flash.page_size if self.mode == "usb" else 1024)
        rest = self.args(6 + size + 1, "STX")
        if rest is None:
            return self.reply(NAK)
        no, inv, addr, data, cs = rest[0], rest[1], le32(rest, 2), rest[6:6 + size], rest[-1]
        if inv != (~no & 0xFF) or (sum(rest[2:6]) + sum(data)) & 0xFF != cs:
            log("STX #%d addr=0x%08X: bad packet number or checksum -> NAK" % (no, addr))
            return self.reply(NAK)
        if (no, addr) == self.last_pkt:
            log("STX #%d addr=0x%08X: repeated, answered again" % (no, addr))
            return self.port.write(self.last_reply)
        if no != (self.last_no + 1) & 0xFF and no not in (0, 1):
            log("STX #%d: expected #%d -> NAK" % (no, (self.last_no + 1) & 0xFF))
            return self.reply(NAK)
        self.in_seq = True
        try:
            what = self.store(addr, data)
            out = bytes([ACK])
            log("STX #%d %s -> ACK" % (no, what))
        except FlashError as e:
            out = bytes([ERR, e.code])
            log("STX #%d addr=0x%08X: %s -> ERR 0x%02X" % (no, addr, e, e.code))
        self.last_no, self.last_pkt, self.last_reply = no, (no, addr), out
        self.port.write(out)

    def store(self, addr, data):
        f = self.flash
        if self.state == "rom" or (f.kind == "nor" and addr < FLASH_BASE):
            self.ram[addr] = len(data)      # RAM: the flash loader (again, if the loader runs)
            return "RAM 0x%08X" % addr
        if f.kind == "nand":                # NAND: page address
            f.program(addr, data, self.cfg)
            return "NAND page 0x%X (block %d)" % (addr, addr // f.ppb)
        f.program(addr - FLASH_BASE, data, self.cfg)
        return "NOR 0x%08X" % addr

    def eot(self):
        self.reply(ACK)
        self.in_seq = False
        if self.ram:
            lo = min(self.ram)
            log("EOT -> ACK: flash loader %d bytes at 0x%08X, starting it" %
                (sum(self.ram.values()), lo))
            self.enter("loader")
        else:
            log("EOT -> ACK")
            self.last_no, self.last_pkt = 0, None

    # ---- loader requests common to both flashes
    def query(self):
        cfg = self.args(4, "QUERY")
        if cfg is None:
            return
        self.cfg = le32(cfg)
        q, f = self.flash.query(), self.flash
        p = bytearray(129)
        struct.pack_into("<HHHBBH", p, 0, 0x8730, 0x0000, 0x0100, f.media, q["mid"], q["did"])
        p[10:22] = q["mfg"].ljust(12)[:12].encode()
        p[22:42] = q["model"].ljust(20)[:20].encode()
        struct.pack_into("<IHIIBHBBI", p, 42, q["page"], q["oob"], q["ppb"], q["blocks"], 1,
                         q["maxbad"], 0, 1, f.size)
        p[128] = sum(p[:128]) & 0xFF
        log("QUERY cfg=0x%08X -> %s, page %d, %d bytes" % (self.cfg, f.kind, q["page"], f.size))
        self.reply(QUERY, p)

    def nextop(self):
        a = self.args(5, "NEXTOP")
        if a is None:
            return
        op = a[0]
        self.reply(ACK)
        if op == 1:
            log("NEXTOP reset -> ACK; reset")
            self.enter("console" if self.mode == "uart" else "rom")
        elif op == 2:
            log("NEXTOP reset with download mode -> ACK; reset")
            self.enter("rom")
        else:
            log("NEXTOP %d -> ACK (keep mode)" % op)

    def fail(self, what, e):
        log("%s: %s -> ERR 0x%02X" % (what, e, e.code))
        self.reply(ERR, e.code)

    # ---- NOR (XM_*)
    def nor_request(self, op):
        ab = self.addr_bytes if self.mode == "uart" else 4
        sizes = {XM_ERASE: ab + 4, XM_READ: ab, XM_CHKSM: ab + 4, XM_RXSTS: 2, XM_TXSTS: 2}
        a = self.args(sizes[op], "XM 0x%02X" % op)
        if a is None:
            return
        if op == XM_TXSTS:
            vals = self.args(a[1], "XM_TXSTS") if 0 < a[1] <= 3 else b""
            if vals is None:
                return
        f = self.flash
        addr = int.from_bytes(a[:ab], "little")
        try:
            if f.kind != "nor":
                raise FlashError(DEV_PARAM, "NOR request on a NAND flash")
            if op == XM_ERASE:
                n = le32(a, ab)
                f.erase(addr, n)
                log("XM_ERASE 0x%06X %d x 4KB -> ACK" % (addr, n))
                self.reply(ACK)
            elif op == XM_READ:
                d = f.read(addr, 1024)
                log("XM_READ 0x%06X" % addr)
                self.reply(XM_READ, d, sum(d) & 0xFF)
            elif op == XM_CHKSM:
                n = le32(a, ab)
                s = f.checksum(addr, n)
                log("XM_CHKSM 0x%06X+0x%X -> 0x%08X" % (addr, n, s))
                self.reply(XM_CHKSM, struct.pack("<I", s))
            elif op == XM_RXSTS:
                d = f.read_sr(a[0], a[1])
                log("XM_RXSTS cmd 0x%02X -> %s" % (a[0], d.hex()))
                self.reply(XM_RXSTS, d)
            else:
                f.write_sr(a[0], vals)
                log("XM_TXSTS cmd 0x%02X %s -> ACK (SR=%s)" % (a[0], vals.hex(), bytes(f.sr).hex()))
                self.reply(ACK)
        except FlashError as e:
            self.fail("XM 0x%02X" % op, e)

    # ---- NAND (DM_*)
    def nand_request(self, op):
        sizes = {DM_ERASE: 5, DM_RXSTS: 2, DM_TXSTS: 3, DM_CHKSM: 12}
        a = self.args(sizes.get(op, 4), "DM 0x%02X" % op)
        if a is None:
            return
        f = self.flash
        try:
            if f.kind != "nand":
                raise FlashError(DEV_PARAM, "NAND request on a NOR flash")
            page = le32(a, 1) if op == DM_ERASE else (le32(a) if len(a) >= 4 else 0)
            if op == DM_ERASE:
                blk = f.erase_block(page, a[0] != 0)
                log("DM_ERASE block %d%s -> ACK" % (blk, " (force)" if a[0] else ""))
                self.reply(ACK)
            elif op == DM_READ:
                d = f.read(page)
                log("DM_READ page 0x%X" % page)
                self.reply(DM_READ, d, sum(d) & 0xFF)
            elif op == DM_CHKBAD:
                bad = f.is_bad(f._block_of(page))
                log("DM_CHKBAD block %d -> %s" % (page // f.ppb, "bad" if bad else "good"))
                self.reply(DM_CHKBAD, DEV_NAND_BAD_BLOCK if bad else 0)
            elif op == DM_MKBAD:
                log("DM_MKBAD block %d -> ACK" % f.mark_bad(page))
                self.reply(ACK)
            elif op == DM_CHKBLK:
                st, pages = f.block_status(page)
                log("DM_CHKBLK block %d -> 0x%02X %s" % (page // f.ppb, st, pages[::-1].hex()))
                self.reply(DM_CHKBLK, st, pages)
            elif op == DM_CHKPAGE:
                f._good(f._block_of(page))
                st = f.page_status(page)
                log("DM_CHKPAGE page 0x%X -> %d" % (page, st))
                self.reply(DM_CHKPAGE, st)
            elif op == DM_CHKSM:
                end, n = le32(a, 4), le32(a, 8)
                s = f.checksum(page, end, n)
                log("DM_CHKSM pages 0x%X..0x%X n=%d -> 0x%08X" % (page, end, n, s))
                self.reply(DM_CHKSM, struct.pack("<I", s))
            elif op == DM_RXSTS:
                v = f.get_feature(a[0], a[1])
                log("DM_RXSTS 0x%02X reg 0x%02X -> 0x%02X" % (a[0], a[1], v))
                self.reply(DM_RXSTS, v)
            else:
                f.set_feature(a[0], a[1], a[2])
                log("DM_TXSTS 0x%02X reg 0x%02X = 0x%02X -> ACK" % (a[0], a[1], a[2]))
                self.reply(ACK)
        except FlashError as e:
            self.fail("DM 0x%02X" % op, e)


def numbers(text):
    return [int(x, 0) for x in text.split(",") if x.strip()] if text else []


def main():
    ap = argparse.ArgumentParser(description="Stand-in for the board (ROM + flash loader).")
    ap.add_argument("port", help="port name to publish, e.g. COM7")
    ap.add_argument("--dir", default=".", help="folder to publish the port in (default .)")
    ap.add_argument("--mode", choices=("usb", "uart"), default="usb")
    ap.add_argument("--flash", choices=("nor", "nand"), default="nor")
    ap.add_argument("--protect", type=lambda s: int(s, 16), default=0,
                    help="initial NOR SR1 / NAND 0xA0 register, hex (e.g. 3C / 38)")
    ap.add_argument("--bad", type=numbers, default=[], help="NAND blocks marked bad, N,N")
    ap.add_argument("--weak", type=numbers, default=[], help="NAND blocks with bitflips, N,N")
    ap.add_argument("--fail-block", type=numbers, default=[],
                    help="NAND block(s) whose page program fails once, then turn bad")
    ap.add_argument("--fail-page", type=int, default=0,
                    help="page of such a block, counted in the block, that fails (default 0)")
    ap.add_argument("--addr-bytes", type=int, choices=(3, 4), default=4,
                    help="UART: address bytes in XM_ERASE/XM_READ/XM_CHKSM")
    ap.add_argument("--mid", type=lambda s: int(s, 16), default=0xC8,
                    help="NAND maker ID, hex (default C8)")
    ap.add_argument("--split", type=int, default=0,
                    help="send replies in pieces of N bytes, 5 ms apart")
    ap.add_argument("--dump", help="write the flash contents to this file on exit")
    o = ap.parse_args()
    if o.mode == "uart" and o.flash == "nand":
        ap.error("the program does not support NAND over UART")
    if o.flash == "nand":
        flash = NandFlash(o.protect, o.mid, o.bad, o.weak, o.fail_block, o.fail_page)
    else:
        flash = NorFlash(o.protect)

    master, slave = os.openpty()
    slave_path = os.ttyname(slave)
    tty.setraw(slave)
    os.close(slave)
    link = os.path.join(o.dir, o.port)
    pnp = link + ".pnp"
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        with open(pnp + ".tmp", "w") as fh:
            fh.write(PNP_USB if o.mode == "usb" else PNP_UART)
        os.replace(pnp + ".tmp", pnp)
        if os.path.islink(link):
            os.unlink(link)
        os.symlink(slave_path, link)
        log("%s -> %s (%s, %s, PnP %s)" % (link, slave_path, o.mode, flash.kind,
                                            PNP_USB if o.mode == "usb" else PNP_UART))
        Board(Port(master, slave_path, o.split), flash, o.mode, o.addr_bytes).run()
    except KeyboardInterrupt:
        pass
    finally:
        if os.path.islink(link) and os.readlink(link) == slave_path:
            os.unlink(link)
        if os.path.exists(pnp):
            os.unlink(pnp)
        if o.dump:
            with open(o.dump, "wb") as fh:
                fh.write(flash.data)
        log("stopped")


if __name__ == "__main__":
    main()
