/*
 * Exercises USB download mode end to end. Each test starts a Board on COM7 with its options,
 * prepares a Window with Ready, and clicks through downloads, reads, erases and the block
 * protection dialog. It then checks the window log, alarms, the board log, and the flash bytes
 * that board.Stop returns after the window has closed. UartTests also calls the static helpers
 * Ready, Download, WaitForEnd, Range and Answer, so changing them changes both files.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImageTool.Tests
{
    // USB download mode against the board stand-in, through the window as a user drives it.
    public class UsbTests
    {
        /// <summary>
        /// Grid column indices used by Ready; WindowTests keeps the same numbers for these two
        /// columns.
        /// </summary>
        private const int Enabled = 0, ImagePath = 2;

        // Opens the profile, picks the board's port and puts the images in the grid's first rows; a null image leaves its row off.
        public static Window Ready(WorkFolder folder, string profile, string port, params string[] images)
        {
            Window window = new Window();
            window.Open(profile);
            window.SelectPort(port);
            // The row count is read again on every pass. Rows beyond the given images get a null
            // path and an unticked box, so leftovers from the profile are cleared. For example,
            // Ready(folder, profile, port, null, app) leaves row 0 empty and unticked and puts app
            // in row 1, ticked. Images beyond the grid's rows are ignored.
            for (int row = 0; row < Ui.Call(() => window.Get<DataGridView>("dataGridView1").Rows.Count); row++)
            {
                window.SetCell(row, ImagePath, row < images.Length ? images[row] : null);
                window.SetCell(row, Enabled, row < images.Length && images[row] != null);
            }
            return window;
        }

        /// <summary>
        /// Clicks Download, waits for the expected log line, then waits for the window to be idle.
        /// Callers pass a different line when the run is meant to end in an abort.
        /// </summary>
        public static void Download(Window window, string expect = "All images download done.")
        {
            window.Click("button_Download");
            window.WaitForLog(expect);
            WaitForEnd(window);
        }

        /// <summary>
        /// Idle needs two things: the download button's text back to Download, because that button
        /// acts as stop while a run is active, and the erase button enabled again.
        /// </summary>
        public static void WaitForEnd(Window window)
        {
            Ui.WaitFor(() => Ui.Call(() => window.Get<Button>("button_Download").Text == "Download" && window.Get<Button>("button_Erase").Enabled), "the download to end");
        }

        /// <summary>
        /// Skip and Take stop short instead of throwing. A dump shorter than offset plus length
        /// gives a shorter array, and the equality assertion then fails.
        /// </summary>
        public static byte[] Range(byte[] flash, int offset, int length)
        {
            return flash.Skip(offset).Take(length).ToArray();
        }

        // The board hands its replies on in pieces, as a USB-serial bridge can.
        [Fact]
        public void DownloadToNorWritesBothImages()
        {
            // With --split 64 on the board, the 70001-byte app must still arrive whole at flash
            // offset 0x6000, and boot at offset 0.
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", "--split 64"))
            {
                string boot = folder.Image("boot.bin", 5000, 1);
                string app = folder.Image("app.bin", 70001, 2);
                using (Window window = Ready(folder, folder.Profile("nor.rdev"), "COM7", boot, app))
                {
                    Control.CheckForIllegalCrossThreadCalls = true; // as under a debugger; the next window turns it off
                    Download(window);
                    Assert.Contains("* BootMediaType:NOR", window.Log);
                    Assert.Contains("boot download done.", window.Log);
                    Assert.Contains("app download done.", window.Log);
                }
                byte[] flash = board.Stop();
                Assert.Equal(File.ReadAllBytes(boot), Range(flash, 0, 5000));
                Assert.Equal(File.ReadAllBytes(app), Range(flash, 0x6000, 70001));
            }
        }

        [Fact]
        public void StopAbortsTheDownload()
        {
            // The 300000-byte app is large enough for the second click to land while it is still
            // being sent. The board is never stopped here, so the flash is not checked.
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7"))
            {
                string app = folder.Image("app.bin", 300000, 3);
                string profile = folder.Profile("nor.rdev");
                using (Window window = Ready(folder, profile, "COM7", null, app))
                {
                    window.Click("button_Download");
                    window.WaitForLog("app download...");
                    window.Click("button_Download");
                    window.WaitForLog("WARN: Images download aborted!");
                    Assert.DoesNotContain("All images download done.", window.Log);
                }
            }
        }

        // A checksum over more than 5 MB waits a time that is no multiple of 10 ms; a board in its log console stays silent.
        [Fact]
        public void NorChecksumOfASilentBoardTimesOut()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", "--mode uart"))
            using (System.IO.Ports.SerialPort port = new System.IO.Ports.SerialPort("COM7", 115200))
            {
                // UBurn is driven directly on a port the test opens itself, with no window,
                // against a board in UART mode that never answers the checksum request.
                UBurn burn = new UBurn(port);
                port.Open();
                uint sum = 0;
                // 0x500000 is 5242880 bytes. Running the call in Task.Run lets Wait(30000) end the
                // test if the timeout never fires. The sum is passed by ref from the lambda's
                // captured local.
                System.Threading.Tasks.Task<int> checksum = System.Threading.Tasks.Task.Run(() => burn.NOR_CalculateChecksum(ref sum, UBurn.FLASH_BASE_ADDR, 0x500000));
                Assert.True(checksum.Wait(30000), "the checksum request never timed out");
                // Result is read only after Wait has returned true, so it does not block.
                Assert.Equal(ErrorCode.CODE_SERIAL_READ_TIMEOUT, checksum.Result);
            }
        }

        [Fact]
        public void DownloadRefusesImageLargerThanItsRange()
        {
            // No board is started. The size check must fail before any port is touched, which the
            // missing "is opened" log line confirms. 0x6001 bytes is one byte past 0x6000, the
            // offset where the app begins in the NOR flash dumps of the other tests.
            using (WorkFolder folder = new WorkFolder())
            {
                string boot = folder.Image("boot.bin", 0x6001, 4);
                using (Window window = new Window())
                {
                    window.Open(folder.Profile("nor.rdev"));
                    window.SetCell(0, ImagePath, boot);
                    // Row 1 is unticked, so only the oversized boot image is checked.
                    window.SetCell(1, Enabled, false);
                    window.Click("button_Download");
                    Assert.Equal("Error: Image file " + boot + " is too large for image 1, please adjust the memory layout!", Ui.Alarm());
                    Assert.DoesNotContain("is opened", window.Log);
                }
            }
        }

        [Fact]
        public void NandProfileOnNorBoardIsAMismatch()
        {
            // The NOR board and the NAND profile disagree. The alarm lists the device first and
            // the profile second, each on its own line, and the run ends with an error in the log.
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7"))
            {
                string boot = folder.Image("boot.bin", 3000, 5);
                using (Window window = Ready(folder, folder.Profile("nand.rdev"), "COM7", boot))
                {
                    window.Click("button_Download");
                    Assert.StartsWith("Error: Flash type mis-match:\n* Device: NOR\n* Device Profile: NAND", Ui.Alarm());
                    window.WaitForLog("ERROR: Images download fail, Invalid parameter(0x103)!");
                }
            }
        }

        [Fact]
        public void DownloadToNandLandsAroundBadAndFailingBlocks()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", "--flash nand --bad 1 --fail-block 5 --fail-page 3"))
            {
                string boot = folder.Image("boot.bin", 300000, 6);
                string app = folder.Image("app.bin", 400000, 7);
                using (Window window = Ready(folder, folder.Profile("nand.rdev"), "COM7", boot, app))
                {
                    Download(window);
                    Assert.Contains("* BootMediaType:NAND", window.Log);
                }
                // The board is started with block 1 bad and block 5 failing. With 0x20000-byte
                // (131072) blocks, boot's first block lands in block 0, and its remaining 168928
                // bytes skip block 1 and start at block 2. The app starts at block 4, which is
                // 0x08080000 in the theory below. After its first block it skips block 5, so its
                // remaining 268928 bytes start at block 6.
                const int Block = 0x20000;
                byte[] flash = board.Stop();
                byte[] bootData = File.ReadAllBytes(boot), appData = File.ReadAllBytes(app);
                Assert.Equal(Range(bootData, 0, Block), Range(flash, 0, Block));
                Assert.Equal(Range(bootData, Block, 300000 - Block), Range(flash, 2 * Block, 300000 - Block));
                Assert.Equal(Range(appData, 0, Block), Range(flash, 4 * Block, Block));
                Assert.Equal(Range(appData, Block, 400000 - Block), Range(flash, 6 * Block, 400000 - Block));
            }
        }

        [Fact]
        public void BlockProtectionAsksUnlocksRestoresAbortsAndRemembers()
        {
            // One window runs three downloads. The first unlocks and restores. The second aborts
            // with remember ticked. The third must abort without any dialog, because the choice is
            // now remembered. The flash keeps the boot image from the first run.
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", "--protect 3C"))
            {
                string boot = folder.Image("boot.bin", 2000, 8);
                using (Window window = Ready(folder, folder.Profile("nor.rdev"), "COM7", boot))
                {
                    window.Click("button_Download");
                    Answer("Unlock and restore", false);
                    window.WaitForLog("All images download done.");
                    window.WaitForLog("Restore the flash block protection...");
                    WaitForEnd(window);

                    // The protection is back: the next download asks again.
                    window.Click("button_Download");
                    Answer("Abort", true);
                    window.WaitForLog("WARN: Images download aborted!");
                    WaitForEnd(window);
                    Assert.True(Ui.Call(() => window.Get<ToolStripMenuItem>("rememberFlashProtectionProcessForDownloadToolStripMenuItem").Checked));

                    // Clearing the log limits the warning check below to the third run. Download
                    // is given the abort line because no dialog is answered this time.
                    Ui.Do(() => window.Get<RichTextBox>("richTextBox1").Clear());
                    Download(window, "WARN: Images download aborted!");
                    Assert.Contains("WARNING: Operation aborted for block protection.", window.Log);
                }
                Assert.Equal(File.ReadAllBytes(boot), Range(board.Stop(), 0, 2000));
            }
        }

        /// <summary>
        /// Waits for the confirmation dialog and checks that its first label mentions 0x3C, the
        /// protection value both calling tests give the board. It then sets the first checkbox to
        /// the remember value and clicks the button whose text matches. First throws if no such
        /// button exists.
        /// </summary>
        public static void Answer(string button, bool remember)
        {
            FlashProtectionProcessConfirmForm form = Ui.WaitForForm<FlashProtectionProcessConfirmForm>(f => true, "the block protection dialog");
            Ui.Do(() =>
            {
                Assert.Contains("0x3C", Ui.Controls(form).OfType<Label>().First().Text);
                Ui.Controls(form).OfType<CheckBox>().First().Checked = remember;
                Ui.Controls(form).OfType<Button>().First(b => b.Text == button).PerformClick();
            });
        }

        /// <summary>
        /// Runs once per media type, using the app row's start address for that profile: 0x08006000
        /// on NOR and 0x08080000 on NAND. Size 8 covers the 8192-byte app.
        /// </summary>
        [Theory]
        [InlineData("nor.rdev", "--flash nor", 0x08006000)]
        [InlineData("nand.rdev", "--flash nand", 0x08080000)]
        public void ReadGivesTheFlashAndEraseBlanksIt(string profile, string flash, uint address)
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", flash))
            {
                folder.Settings(s => s.ExpertMode = 3034);
                string app = folder.Image("app.bin", 8192, 9);
                using (Window window = Ready(folder, folder.Profile(profile), "COM7", null, app))
                {
                    Download(window);

                    // The read lands in a file named from the lowercase hex address, for example
                    // 0x8006000.bin. The address box takes the eight-digit uppercase form,
                    // 0x08006000.
                    string read = folder.File(string.Format("0x{0:x}.bin", address));
                    Ui.Do(() => window.Get<TextBox>("textBox_EraseAddr").Text = string.Format("0x{0:X8}", address));
                    Ui.Do(() => window.Get<TextBox>("textBox_EraseSize").Text = "8");
                    window.Click("button_Read");
                    window.WaitForLog("flash read done.");
                    Assert.Equal(File.ReadAllBytes(app), File.ReadAllBytes(read));

                    window.Click("button_Erase");
                    window.WaitForLog("flash erase done.");
                    // Read is clicked again only once its button is enabled, which marks the end
                    // of the erase.
                    Ui.WaitFor(() => Ui.Call(() => window.Get<Button>("button_Read").Enabled), "the erase to end");
                    window.Click("button_Read");
                    // Splitting on the done line gives three parts once it has appeared twice, so
                    // the wait ends after the second read.
                    Ui.WaitFor(() => window.Log.Split(new[] { "flash read done." }, StringSplitOptions.None).Length == 3, "the second read");
                    Assert.True(File.ReadAllBytes(read).All(b => b == 0xFF));
                }
            }
        }

        [Fact]
        public void ResetAfterDownloadResetsTheBoard()
        {
            // With the boot config set to BOOT, the download must be followed by a reset that the
            // board log records as acknowledged. The wait message carries the board log so a
            // failure shows it.
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7"))
            {
                folder.Settings(s => s.BootConfig = (int)PrivevioBootCfg.BOOT);
                string boot = folder.Image("boot.bin", 1000, 10);
                using (Window window = Ready(folder, folder.Profile("nor.rdev"), "COM7", boot))
                {
                    Download(window);
                    Ui.WaitFor(() => board.Log.Contains("NEXTOP reset -> ACK; reset"), "the board's reset; board log:\n" + board.Log);
                }
            }
        }
    }
}
