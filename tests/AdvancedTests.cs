/*
 * Drives the Advanced menu's register and bad-block forms from start to finish. Each test makes a
 * WorkFolder and starts a Board that publishes COM7 with chosen flash options, turns expert mode
 * on in Setting.json, and gets the main window ready on that port. It then opens one form from its
 * menu item. Every read or write of the form's private controls is reflected through Field and run
 * on the shared UI thread via Ui. Clicks go through Post, so a message box or confirmation they
 * raise can be read and closed afterwards with Ui.Alarm or Ui.WaitForForm. Results are checked in
 * register labels, grid cell colours and the board's own log.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ImageTool.Tests
{
    // The Advanced menu's forms against the board stand-in.
    public class AdvancedTests
    {
        /// <summary>
        /// Looks up a non-public instance field by name and reads it on the UI thread. A wrong name
        /// leaves GetField returning null, so GetValue throws. A field of another type fails the
        /// cast to T.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return Ui.Call(() => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner));
        }

        /// <summary>
        /// Uses Post, not Do, so the test thread is not blocked when the click opens a modal
        /// message box or confirmation. The caller must then wait for whatever the click produces.
        /// </summary>
        public static void Press(Form form, string button)
        {
            Ui.Post(() => Field<Button>(form, button).PerformClick());
        }

        /// <summary>
        /// The menu click is posted, then the method waits up to 60 s for any visible form of type
        /// TForm and returns the last one listed.
        /// </summary>
        public static TForm OpenForm<TForm>(Window window, string item) where TForm : Form
        {
            window.Click(item);
            return Ui.WaitForForm<TForm>(f => true, typeof(TForm).Name);
        }

        /// <summary>
        /// Clears the label before the read because the wait only checks for a non-empty label. If
        /// the label kept "0x08" from an earlier read, a second read of the same register would
        /// pass at once without waiting for the new value. The timeout message carries the main
        /// window's log to help find why no value came.
        /// </summary>
        public static string ReadRegister(Window window, Form form, string combo, int index, string button, string label)
        {
            Ui.Do(() => Field<Label>(form, label).Text = "");
            Ui.Do(() => Field<ComboBox>(form, combo).SelectedIndex = index);
            Press(form, button);
            Ui.WaitFor(() => Ui.Call(() => Field<Label>(form, label).Text) != "", "a register value; log:\n" + window.Log);
            return Ui.Call(() => Field<Label>(form, label).Text);
        }

        // Writes status register 1 from the form, then reads it back there.
        public static string WriteAndReadNorRegister1(Window window, NorFlashRegisterAccessForm form, string value)
        {
            Ui.Do(() => Field<TextBox>(form, "textBox_TxStsRegVal1").Text = value);
            Press(form, "button_TxStatus");
            // The log line marks the board's side of the write as done. The wait on the read
            // button then treats its re-enabling as the form leaving its busy state, before
            // reading back with command index 0.
            window.WaitForLog("Write NOR flash register done.");
            Ui.WaitFor(() => Ui.Call(() => Field<Button>(form, "button_RxStatus").Enabled), "the write to end");
            return ReadRegister(window, form, "comboBox_RxStsRegCmd", 0, "button_RxStatus", "label_RxStsRegVal");
        }

        /// <summary>
        /// The board starts with "--protect 08", so the first read of status register 1 (command
        /// index 0) must show 0x08. Writing 1C must then read back 0x1C.
        /// </summary>
        [Fact]
        public void NorRegisterReadWriteOverUsb()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", "--protect 08"))
            {
                folder.Settings(s => s.ExpertMode = 1);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nor.rdev"), "COM7"))
                {
                    NorFlashRegisterAccessForm form = OpenForm<NorFlashRegisterAccessForm>(window, "norFlashStatusRegisterAccessToolStripMenuItem");
                    Control.CheckForIllegalCrossThreadCalls = true; // as under a debugger; the next window turns it off
                    Assert.Equal("0x08", ReadRegister(window, form, "comboBox_RxStsRegCmd", 0, "button_RxStatus", "label_RxStsRegVal"));

                    Assert.Equal("0x1C", WriteAndReadNorRegister1(window, form, "1C"));

                    // Register 2 alone: its value box is the one to fill.
                    Ui.Do(() => Field<ComboBox>(form, "comboBox_TxStsRegCmd").SelectedIndex = 1);
                    // After choosing the second write command, only the second of the three value
                    // boxes may be enabled. The array lists their Enabled states in box order 1,
                    // 2, 3.
                    Assert.Equal(new[] { false, true, false }, Ui.Call(() => new[] { "textBox_TxStsRegVal1", "textBox_TxStsRegVal2", "textBox_TxStsRegVal3" }.Select(b => Field<TextBox>(form, b).Enabled).ToArray()));
                    Ui.Do(() => form.Close());
                }
            }
        }

        /// <summary>
        /// The board runs as NAND with "--mid EF --protect 38". The register at address index 0
        /// reads 0x38, indexes 1 and 2 read the values the board reports, a write of 00 to index 0
        /// reads back 0x00, and index 3 is refused with an error box.
        /// </summary>
        [Fact]
        public void NandRegisterGetSetAndUnsupportedOverUsb()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", "--flash nand --mid EF --protect 38"))
            {
                folder.Settings(s => s.ExpertMode = 1);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nand.rdev"), "COM7"))
                {
                    NandFlashRegisterAccessForm form = OpenForm<NandFlashRegisterAccessForm>(window, "nandFlashStatusRegisterAccessToolStripMenuItem");
                    Control.CheckForIllegalCrossThreadCalls = true; // as under a debugger; the next window turns it off
                    Assert.Equal("0x38", ReadRegister(window, form, "comboBox_NandRxStsRegAddr", 0, "button_NandRxStatus", "label_NandRxStsRegVal"));
                    Assert.Equal("0x10", ReadRegister(window, form, "comboBox_NandRxStsRegAddr", 1, "button_NandRxStatus", "label_NandRxStsRegVal"));
                    Assert.Equal("0x00", ReadRegister(window, form, "comboBox_NandRxStsRegAddr", 2, "button_NandRxStatus", "label_NandRxStsRegVal"));

                    Ui.Do(() => Field<ComboBox>(form, "comboBox_NandTxStsRegAddr").SelectedIndex = 0);
                    Ui.Do(() => Field<TextBox>(form, "textBox_NandTxStsRegVal").Text = "00");
                    Press(form, "button_NandTxStatus");
                    // Press only posts the click, so the success box is waited for, closed and
                    // returned here as "caption: text" by Ui.Alarm.
                    Assert.Equal("Info: Succeed to write flash register.", Ui.Alarm());
                    Ui.WaitFor(() => Ui.Call(() => Field<Button>(form, "button_NandRxStatus").Enabled), "the write to end");
                    Assert.Equal("0x00", ReadRegister(window, form, "comboBox_NandRxStsRegAddr", 0, "button_NandRxStatus", "label_NandRxStsRegVal"));

                    Ui.Do(() => Field<ComboBox>(form, "comboBox_NandRxStsRegAddr").SelectedIndex = 3);
                    Press(form, "button_NandRxStatus");
                    Assert.Equal("Error: Operation NOT supported!", Ui.Alarm());
                    Ui.Do(() => form.Close());
                }
            }
        }

        /// <summary>
        /// The board marks block 3 bad and block 6 weak. A plain scan finds only the bad block. A
        /// scan with weak checking also finds block 6, the bad/weak filter shows rows 3 and 6, and
        /// marking block 10 bad and block 3 good changes what the next plain scan reports.
        /// </summary>
        [Fact]
        public void BadBlockScanShowsFiltersAndMarks()
        {
            using (WorkFolder folder = new WorkFolder())
            using (Board board = new Board(folder, "COM7", "--flash nand --bad 3 --weak 6"))
            {
                folder.Settings(s => s.ExpertMode = 1);
                using (Window window = UsbTests.Ready(folder, folder.Profile("nand.rdev"), "COM7"))
                {
                    NandBbmForm form = OpenForm<NandBbmForm>(window, "nandFlashBadBlockManagementToolStripMenuItem");
                    DataGridView grid = Field<DataGridView>(form, "dataGridView");

                    Press(form, "button_Scan");
                    Assert.Equal("Warning: NAND scan done, 1 bad block(s) and 0 weak block(s) found!", Ui.Alarm());
                    // The scan's message box can close before the grid is filled, so the test
                    // waits for all 128 block rows before reading any cell.
                    Ui.WaitFor(() => Ui.Call(() => grid.Rows.Count) == 128, "128 blocks listed");
                    Assert.Equal(Color.Red, Ui.Call(() => grid.Rows[3].Cells[1].Style.BackColor));

                    Ui.Do(() => Field<CheckBox>(form, "checkBox_CheckWeakBlocks").Checked = true);
                    Press(form, "button_Scan");
                    Assert.Equal("Warning: NAND scan done, 1 bad block(s) and 1 weak block(s) found!", Ui.Alarm());
                    Ui.WaitFor(() => Ui.Call(() => grid.Rows.Count) == 128, "128 blocks listed");
                    Assert.Equal(Color.Yellow, Ui.Call(() => grid.Rows[6].Cells[1].Style.BackColor));
                    // In the weak block's row, the cell at column 2 + 5 is expected yellow and the
                    // one at 2 + 6 is not. So the weak mark sits on a single cell past the first
                    // two columns, not on the whole row.
                    Assert.Equal(Color.Yellow, Ui.Call(() => grid.Rows[6].Cells[2 + 5].Style.BackColor));
                    Assert.NotEqual(Color.Yellow, Ui.Call(() => grid.Rows[6].Cells[2 + 6].Style.BackColor));

                    Ui.Do(() => Field<CheckBox>(form, "checkBox_ShowBadAndWeakBlocksOnly").Checked = true);
                    Assert.Equal(new[] { 3, 6 }, Ui.Call(() => grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Index).ToArray()));
                    Ui.Do(() => Field<CheckBox>(form, "checkBox_ShowBadAndWeakBlocksOnly").Checked = false);

                    Mark(form, grid, 10, "button_MarkBad");
                    Mark(form, grid, 3, "button_MarkGood");
                    Ui.Do(() => Field<CheckBox>(form, "checkBox_CheckWeakBlocks").Checked = false);
                    Press(form, "button_Scan");
                    Assert.Equal("Warning: NAND scan done, 1 bad block(s) and 0 weak block(s) found!", Ui.Alarm());
                    Ui.WaitFor(() => Ui.Call(() => grid.Rows.Count) == 128, "128 blocks listed");
                    // The rescan still counts one bad block, but now it is block 10. Row 3 is no
                    // longer red, so both marks reached the board.
                    Assert.Equal(Color.Red, Ui.Call(() => grid.Rows[10].Cells[1].Style.BackColor));
                    Assert.NotEqual(Color.Red, Ui.Call(() => grid.Rows[3].Cells[1].Style.BackColor));
                    Ui.Do(() => form.Close());
                }
                // The board's log, read after the window has closed, shows the forced erase of
                // block 3 that the test expects from marking it good.
                Assert.Contains("DM_ERASE block 3 (force) -> ACK", board.Log);
            }
        }

        /// <summary>
        /// Sets the column-0 check of every row, true only for the given block, so exactly one
        /// block is selected. It then presses the mark button, waits for the ConfirmForm, and
        /// clicks its button whose DialogResult is OK. The click runs inside Ui.Do because the
        /// confirmation is already open and the click returns. The success box is then expected.
        /// </summary>
        private static void Mark(NandBbmForm form, DataGridView grid, int block, string button)
        {
            Ui.Do(() =>
            {
                foreach (DataGridViewRow row in grid.Rows)
                {
                    row.Cells[0].Value = row.Index == block;
                }
            });
            Press(form, button);
            ConfirmForm confirm = Ui.WaitForForm<ConfirmForm>(f => true, "the confirmation");
            Ui.Do(() => Ui.Controls(confirm).OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick());
            Assert.Equal("Info: Mark block done.", Ui.Alarm());
        }
    }
}
