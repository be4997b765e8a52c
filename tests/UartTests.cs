/*
 * Drives the tool's window through UART download mode against a board on COM7 started with --mode
 * uart, then checks the window log, the board log and the flash bytes the board returns from Stop.
 * Each test builds a WorkFolder, starts the Board in it before the window so COM7 can be selected,
 * and prepares the window with UsbTests.Ready. The tests reuse the UsbTests helpers Download,
 * WaitForEnd, Range and Answer. Where the flash is checked, board.Stop is called only after the
 * window's using block has ended.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace ImageTool.Tests
{
    // UART download mode (XModem) against the board stand-in's UART side.
    public class UartTests
    {
        /// <summary>
        /// Board option shared by every test here; the block protection and register tests append
        /// another option after it.
        /// </summary>
        private const string Uart = "--mode uart";

        /// <summary>
        /// The second download must work without another reboot into download mode. The board log
        /// is never cleared, so Assert.Single over it shows that only the first run sent the reboot
        /// command. Boot and app are then found at flash offsets 0 and 0x6000, the second matching
        /// the app row's start address 0x08006000 in the NOR profile.
        /// </summary>
        [Fact]
        public void DownloadOverUartWritesImagesAndReusesDownloadMode()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", Uart))
            {
                string boot = folder.Image("boot.bin", 5000, 11);
                string app = folder.Image("app.bin", 20003, 12);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nor.rdev"), "COM7", boot, app))
                {
                    UsbTests.Download(window);
                    Assert.Contains("boot download done.", window.Log);
                    Assert.Contains("app download done.", window.Log);
                    Assert.DoesNotContain("ERROR", window.Log);
                    Assert.Contains("console: EW 0x480003C0 0x200", board.Log);

                    // Only the window log is cleared, so the ERROR check after the second run
                    // covers that run alone.
                    Ui.Do(() => window.Get<RichTextBox>("richTextBox1").Clear());
                    UsbTests.Download(window);
                    Assert.DoesNotContain("ERROR", window.Log);
                    Assert.Single(Regex.Matches(board.Log, "console: reboot uartburn").Cast<Match>());
                }
                byte[] flash = board.Stop();
                Assert.Equal(File.ReadAllBytes(boot), UsbTests.Range(flash, 0, 5000));
                Assert.Equal(File.ReadAllBytes(app), UsbTests.Range(flash, 0x6000, 20003));
            }
        }

        /// <summary>
        /// A 500000-byte app keeps the transfer running long enough for a second click on the same
        /// button to act as stop. WaitForEnd then confirms the window is idle again.
        /// </summary>
        [Fact]
        public void StopAbortsUartDownload()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", Uart))
            {
                string app = folder.Image("app.bin", 500000, 14);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nor.rdev"), "COM7", null, app))
                {
                    window.Click("button_Download");
                    window.WaitForLog("app download...");
                    window.Click("button_Download");
                    window.WaitForLog("WARN: Images download aborted!");
                    UsbTests.WaitForEnd(window);
                    Assert.DoesNotContain("All images download done.", window.Log);
                }
            }
        }

        /// <summary>
        /// The board reports protection 0x3C. The first download unlocks, writes and restores it.
        /// Because the protection is back, the second download asks again, and Abort with remember
        /// off ends the run with a failure alarm. The flash still holds the boot image from the
        /// first run.
        /// </summary>
        [Fact]
        public void BlockProtectionOverUartUnlocksRestoresAndAborts()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", Uart, "--protect 3C"))
            {
                string boot = folder.Image("boot.bin", 3000, 15);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nor.rdev"), "COM7", boot))
                {
                    window.Click("button_Download");
                    UsbTests.Answer("Unlock and restore", false);
                    window.WaitForLog("All images download done.");
                    window.WaitForLog("Restore the flash block protection...");
                    UsbTests.WaitForEnd(window);
                    Assert.DoesNotContain("ERROR", window.Log);

                    window.Click("button_Download");
                    UsbTests.Answer("Abort", false);
                    Assert.Equal("Warning: Images download fail", Ui.Alarm());
                    Assert.Contains("WARNING: Operation aborted for block protection.", window.Log);
                    UsbTests.WaitForEnd(window);
                }
                Assert.Equal(File.ReadAllBytes(boot), UsbTests.Range(board.Stop(), 0, 3000));
            }
        }

        /// <summary>
        /// Status register index 0 must read back the 0x04 the board was started with. Indices 1
        /// and 2 are checked only for a two-digit hex format.
        /// </summary>
        [Fact]
        public void NorRegistersOverUart()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", Uart, "--protect 04"))
            {
                folder.Settings(s => s.ExpertMode = 1);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nor.rdev"), "COM7"))
                {
                    NorFlashRegisterAccessForm form = AdvancedTests.OpenForm<NorFlashRegisterAccessForm>(window, "norFlashStatusRegisterAccessToolStripMenuItem");
                    Control.CheckForIllegalCrossThreadCalls = true; // as under a debugger; the next window turns it off
                    Assert.Equal("0x04", AdvancedTests.ReadRegister(window, form, "comboBox_RxStsRegCmd", 0, "button_RxStatus", "label_RxStsRegVal"));
                    Assert.Matches("^0x[0-9A-F]{2}$", AdvancedTests.ReadRegister(window, form, "comboBox_RxStsRegCmd", 1, "button_RxStatus", "label_RxStsRegVal"));
                    Assert.Matches("^0x[0-9A-F]{2}$", AdvancedTests.ReadRegister(window, form, "comboBox_RxStsRegCmd", 2, "button_RxStatus", "label_RxStsRegVal"));

                    // Writing hex 18 and reading back 0x18 checks the write path through the same
                    // form.
                    Assert.Equal("0x18", AdvancedTests.WriteAndReadNorRegister1(window, form, "18"));
                    Ui.Do(() => form.Close());
                }
            }
        }

        /// <summary>
        /// After the refusal the port is closed again, as the awaited log line shows.
        /// </summary>
        [Fact]
        public void NandProfileOverUartIsNotSupported()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", Uart))
            {
                string boot = folder.Image("boot.bin", 3000, 16);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nand.rdev"), "COM7", boot))
                {
                    window.Click("button_Download");
                    Assert.StartsWith("Warning: NAND download via UART are not supported yet", Ui.Alarm());
                    window.WaitForLog("COM7 is closed.");
                }
            }
        }

        /// <summary>
        /// After a normal download, the test opens the port and prepares XModem through the
        /// window's own methods, then drives the mXModem instance directly.
        /// </summary>
        [Fact]
        public void XModemReadsAndErasesTheFlash()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", Uart))
            {
                string app = folder.Image("app.bin", 8192, 17);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nor.rdev"), "COM7", null, app))
                {
                    UsbTests.Download(window);

                    Assert.True((bool)window.Call("Download_OpenSerialPort"));
                    // Download_XmPrepare must return 0 before mXModem is used.
                    Assert.Equal(0, window.Form.Download_XmPrepare(new BackgroundWorker()));
                    XModem xmodem = window.Form.mXModem;
                    string read = folder.File("read.bin");

                    // Size 8 reads back exactly the 8192-byte app from its start address, so the
                    // two files must compare equal.
                    Assert.True(xmodem.ReadFlash(0x08006000, 8, read, true));
                    Assert.Equal(File.ReadAllBytes(app), File.ReadAllBytes(read));
                    // An erase count of 1 blanks only the first 4096 bytes. The next read must
                    // show 0xFF there and the untouched app bytes from offset 4096 on.
                    Assert.True(xmodem.EraseFlash(0x08006000, 1, true));
                    Assert.True(xmodem.ReadFlash(0x08006000, 8, read, true));
                    byte[] after = File.ReadAllBytes(read);
                    Assert.True(after.Take(4096).All(b => b == 0xFF));
                    Assert.Equal(File.ReadAllBytes(app).Skip(4096), after.Skip(4096));
                    // Closes the port this block opened itself.
                    Ui.Do(() => window.Form.Download_CloseSerialPort());
                }
            }
        }
    }
}
