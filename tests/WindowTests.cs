/*
 * Checks the main window without download traffic: start-up with and without settings, opening,
 * saving and refusing device profiles, the encryption tab and its key file, the port list, and
 * menu items whose state is saved. Several tests open Window instances one after another on the
 * same WorkFolder. What one window writes into Setting.json, a profile or Encrypt.ini is then read
 * back by the next window, or checked from the file after that window is disposed.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImageTool.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Image grid column indices; UsbTests uses the same values for Enabled and ImagePath.
        /// </summary>
        private const int Enabled = 0, Name = 1, ImagePath = 2, Browse = 3, Start = 4, End = 5;

        private static void Close(Form form)
        {
            Ui.Do(() => form.Close());
        }

        [Fact]
        public void StartsWithoutSettingsAndWritesDefaults()
        {
            // The folder starts without Setting.json, so constructing the window must create it.
            // The Encrypt, Generate and Security tabs have no parent, which means they are not in
            // any tab control.
            using (WorkFolder folder = new WorkFolder())
            {
                using (Window window = new Window())
                {
                    Assert.True(File.Exists(folder.File("Setting.json")));
                    Assert.Contains("No valid device profile loaded", window.Log);
                    Assert.Null(Ui.Call(() => window.Get<TabPage>("tabPage_Encrypt").Parent));
                    Assert.Null(Ui.Call(() => window.Get<TabPage>("tabPage_Generate").Parent));
                    Assert.Null(Ui.Call(() => window.Get<TabPage>("tabPage_Security").Parent));
                }

                // The settings name a profile that is gone: the window starts as with none.
                folder.Settings(s => s.Profile = folder.File("gone.rdev"));
                using (Window window = new Window())
                {
                    Assert.Contains("No valid device profile loaded", window.Log);
                    Assert.Null(Ui.Call(() => window.Get<TabPage>("tabPage_Encrypt").Parent));
                    TextBox address = window.Get<TextBox>("textBox_EraseAddr");
                    // With no profile loaded, the erase address still defaults to 0x08000000.
                    Assert.Equal("0x08000000", Ui.Call(() => address.Text));

                    // Leaving the erase address empty warns and the window stays.
                    Ui.Post(() =>
                    {
                        address.Text = "";
                        address.Focus();
                        // Moving focus from the emptied address box to the size box triggers the
                        // address check, which warns with the empty value at the end of its text.
                        window.Get<TextBox>("textBox_EraseSize").Focus();
                    });
                    Assert.Equal("Warning: Invalid erase address: ", Ui.Alarm(10));
                }
            }
        }

        [Fact]
        public void OpenShowsProfileAndRefusesOtherFiles()
        {
            using (WorkFolder folder = new WorkFolder())
            {
                // Encrypt.ini uses tab-aligned key lines. The same text must come back at the end
                // with only RDP_KEY changed.
                File.WriteAllText(folder.File("Encrypt.ini"), "MODE\t\t\t=RSIP\nRDP_KEY\t\t\t=11111111111111111111111111111111\nRSIP_KEY\t\t=22222222222222222222222222222222\nRSIP_IV\t\t\t=3333333333333333\n");
                // A file with the profile extension but no profile content, used to trigger the
                // load error below.
                File.WriteAllText(folder.File("notes.rdev"), "not a profile");
                string nor = folder.Profile("nor.rdev");
                string nand = folder.Profile("nand.rdev");
                using (Window window = new Window())
                {
                    // Loading the NOR profile fills the grid and sets the baud rate. It enables
                    // the NOR register item but not the NAND bad block item, shows the encryption
                    // tab, and picks RSIP mode and its key from Encrypt.ini.
                    window.Open(nor);

                    Assert.Equal("boot", window.Row(0).Cells[Name].Value);
                    Assert.Equal("0x08006000", window.Row(1).Cells[Start].Value);
                    Assert.EndsWith("(RTL872XD)", Ui.Call(() => window.Form.Text));
                    Assert.Equal("115200", Ui.Call(() => window.Get<ComboBox>("comboBox_Baudrate").Text));
                    Assert.True(Ui.Call(() => window.Get<ToolStripMenuItem>("norFlashStatusRegisterAccessToolStripMenuItem").Enabled));
                    Assert.False(Ui.Call(() => window.Get<ToolStripMenuItem>("nandFlashBadBlockManagementToolStripMenuItem").Enabled));
                    Assert.NotNull(Ui.Call(() => window.Get<TabPage>("tabPage_Encrypt").Parent));
                    Assert.Equal("RSIP", Ui.Call(() => window.Get<ComboBox>("comboBox_EncMode").Text));
                    Assert.Equal("22222222222222222222222222222222", Ui.Call(() => window.Get<TextBox>("textBox_Key").Text));

                    // The NAND profile flips both menu items and hides the encryption tab.
                    window.Open(nand);
                    Assert.True(Ui.Call(() => window.Get<ToolStripMenuItem>("nandFlashBadBlockManagementToolStripMenuItem").Enabled));
                    Assert.False(Ui.Call(() => window.Get<ToolStripMenuItem>("norFlashStatusRegisterAccessToolStripMenuItem").Enabled));
                    Assert.Null(Ui.Call(() => window.Get<TabPage>("tabPage_Encrypt").Parent));

                    window.Click("toolStripMenuItem_Open");
                    Ui.AnswerFileDialog(folder.File("notes.rdev"));
                    // A failed open keeps the profile already loaded, so the title still carries
                    // the NAND profile's suffix.
                    Assert.StartsWith("Error: Fail to load device profile", Ui.Alarm());
                    Assert.EndsWith("(NAND-SAMPLE)", Ui.Call(() => window.Form.Text));

                    window.Open(nor);
                    ComboBox mode = window.Get<ComboBox>("comboBox_EncMode");
                    TextBox key = window.Get<TextBox>("textBox_Key");
                    // Mode index 0 shows the RDP key and disables the IV box; index 1 shows the
                    // RSIP key and enables it. The key typed under index 0 stays with that mode
                    // and is in Encrypt.ini once the window is disposed.
                    Ui.Do(() => mode.SelectedIndex = 0);
                    Assert.Equal("11111111111111111111111111111111", Ui.Call(() => key.Text));
                    Assert.False(Ui.Call(() => window.Get<TextBox>("textBox_IV").Enabled));
                    Ui.Do(() => key.Text = "44444444444444444444444444444444");
                    Ui.Do(() => mode.SelectedIndex = 1);
                    Assert.Equal("22222222222222222222222222222222", Ui.Call(() => key.Text));
                    Assert.True(Ui.Call(() => window.Get<TextBox>("textBox_IV").Enabled));
                }
                Assert.Equal("MODE\t\t\t=RSIP\nRDP_KEY\t\t\t=44444444444444444444444444444444\nRSIP_KEY\t\t=22222222222222222222222222222222\nRSIP_IV\t\t\t=3333333333333333\n", File.ReadAllText(folder.File("Encrypt.ini")));
            }
        }

        [Fact]
        public void SaveAndSaveAsKeepEditsAndTheProfileReloads()
        {
            using (WorkFolder folder = new WorkFolder())
            {
                string nor = folder.Profile("nor.rdev");
                string image = folder.Image("boot.bin", 100, 1);
                using (Window window = new Window())
                {
                    window.Open(nor);
                    // Clicking row 0's Browse cell goes through the grid's own handler and a file
                    // dialog. The wait ends once the chosen path is in the cell.
                    Ui.Post(() => window.Call("dataGridView1_CellContentClick", null, new DataGridViewCellEventArgs(Browse, 0)));
                    Ui.AnswerFileDialog(image);
                    Ui.WaitFor(() => image.Equals(window.Row(0).Cells[ImagePath].Value), "the browsed image in the grid");
                    // Row 1's end address is edited so the save can be checked by loading the
                    // profile file back as an object.
                    window.SetCell(1, End, "0x08200000");

                    window.Click("toolStripMenuItem_Save");
                    window.WaitForLog("Device profile " + nor + " saved.");
                    PrivevioDeviceProfile saved = (PrivevioDeviceProfile)JsonUtils.LoadFromFile(nor, typeof(PrivevioDeviceProfile), true);
                    Assert.Equal(0x08200000u, saved.Images[1].EndAddress);

                    // A start address with non-hex characters stops the save with an alarm naming
                    // the row. The file must still equal the copy loaded after the earlier save.
                    window.SetCell(0, Start, "0x0800zz00");
                    window.Click("toolStripMenuItem_Save");
                    Assert.Equal("Error: Invalid start address 0x0800zz00 for boot", Ui.Alarm());
                    Assert.Equal(saved, JsonUtils.LoadFromFile(nor, typeof(PrivevioDeviceProfile), true));

                    window.SetCell(0, Start, "0x08001000");
                    // Save As writes the corrected start address into copy.rdev, which also
                    // becomes the profile named in Setting.json. Row 0's image path is stored
                    // there too, as the checks after the window closes show.
                    window.Click("toolStripMenuItem_SaveAs");
                    Ui.AnswerFileDialog(folder.File("copy.rdev"));
                    window.WaitForLog("Device profile " + folder.File("copy.rdev") + " saved.");
                    Assert.Equal(0x08001000u, ((PrivevioDeviceProfile)JsonUtils.LoadFromFile(folder.File("copy.rdev"), typeof(PrivevioDeviceProfile), true)).Images[0].StartAddress);
                }

                RtSettings settings = (RtSettings)JsonUtils.LoadFromFile(folder.File("Setting.json"), typeof(RtSettings), false);
                Assert.Equal(folder.File("copy.rdev"), settings.Profile);
                Assert.Equal(image, settings.Images[0].ImagePath);

                string app = folder.Image("app.bin", 100, 2);
                // The next window loads copy.rdev from the settings and restores row 0's image. A
                // browse into row 1 made without any save is still present in the third window, so
                // image paths persist without a profile save.
                using (Window window = new Window())
                {
                    Assert.Contains("Device profile " + folder.File("copy.rdev") + " loaded.", window.Log);
                    Assert.Equal("0x08001000", window.Row(0).Cells[Start].Value);
                    Assert.Equal(image, window.Row(0).Cells[ImagePath].Value);
                    Ui.Post(() => window.Call("dataGridView1_CellContentClick", null, new DataGridViewCellEventArgs(Browse, 1)));
                    Ui.AnswerFileDialog(app);
                    Ui.WaitFor(() => app.Equals(window.Row(1).Cells[ImagePath].Value), "the browsed image in the grid");
                }

                using (Window window = new Window())
                {
                    Assert.Equal(image, window.Row(0).Cells[ImagePath].Value);
                    Assert.Equal(app, window.Row(1).Cells[ImagePath].Value);
                }
            }
        }

        [Fact]
        public void ComListFollowsPortsThatComeAndGoAndTheChosenPortComesBack()
        {
            // Boards on COM7 and COM8 make both ports available. The first window picks COM7, then
            // COM8, and saves. The second must reopen on COM8, both in the combo text, which ends
            // with the port in parentheses, and in serialPort1; it then picks COM7 without saving.
            // The third window must come back on COM7, and stopping the COM8 board must drop COM8
            // from its list while the window is open.
            using (WorkFolder folder = new WorkFolder())
            using (new Board(folder, "COM7"))
            using (Board board = new Board(folder, "COM8"))
            {
                string nor = folder.Profile("nor.rdev");
                using (Window window = new Window())
                {
                    window.Open(nor);
                    window.SelectPort("COM7");
                    window.SelectPort("COM8");
                    window.Click("toolStripMenuItem_Save");
                    window.WaitForLog("Device profile " + nor + " saved.");
                }

                using (Window window = new Window())
                {
                    Assert.EndsWith("(COM8)", Ui.Call(() => window.Get<ComboBox>("comboBox_COM").Text));
                    Assert.Equal("COM8", Ui.Call(() => window.Get<System.IO.Ports.SerialPort>("serialPort1").PortName));
                    window.SelectPort("COM7");
                }

                using (Window window = new Window())
                {
                    Assert.EndsWith("(COM7)", Ui.Call(() => window.Get<ComboBox>("comboBox_COM").Text));
                    board.Stop();
                    Ui.WaitFor(() => !Ui.Call(() => window.Get<ComboBox>("comboBox_COM").Items.Cast<string>().Any(i => i.EndsWith("(COM8)"))), "COM8 to leave the list");
                }
            }
        }

        [Fact]
        public void AdvancedItemsOpenTheirFormsAndConfigSurvivesRestart()
        {
            using (WorkFolder folder = new WorkFolder())
            {
                // Settings start with expert mode 1, under which the Read button is hidden, and
                // with erase protection set to Unlock, which shows as a ticked remember item.
                folder.Settings(s => { s.ExpertMode = 1; s.FlashProtectionProcessForErase = RtSettings.FlashProtectionProcessUnlock; });
                string nor = folder.Profile("nor.rdev");
                string nand = folder.Profile("nand.rdev");
                using (Window window = new Window())
                {
                    Assert.False(Ui.Call(() => window.Get<Button>("button_Read").Visible));
                    // Each register or bad block item is clicked only after opening a profile of
                    // the matching flash type. Each form is closed before the next click.
                    window.Open(nor);
                    window.Click("norFlashStatusRegisterAccessToolStripMenuItem");
                    Close(Ui.WaitForForm<NorFlashRegisterAccessForm>(f => true, "the NOR register form"));

                    window.Open(nand);
                    window.Click("nandFlashStatusRegisterAccessToolStripMenuItem");
                    Close(Ui.WaitForForm<NandFlashRegisterAccessForm>(f => true, "the NAND register form"));
                    window.Click("nandFlashBadBlockManagementToolStripMenuItem");
                    Close(Ui.WaitForForm<NandBbmForm>(f => true, "the bad block form"));

                    Assert.True(Ui.Call(() => window.Get<ToolStripMenuItem>("rememberFlashProtectionProcessForEraseToolStripMenuItem").Checked));
                    // Unticking remember stores Prompt for erase protection. The
                    // reset-after-download tick is waited on before the window closes. Both values
                    // must be in Setting.json and shown by the next window.
                    window.Click("rememberFlashProtectionProcessForEraseToolStripMenuItem");
                    window.Click("toolStripMenuItem_ResetAfterDownload");
                    Ui.WaitFor(() => Ui.Call(() => window.Get<ToolStripMenuItem>("toolStripMenuItem_ResetAfterDownload").Checked), "reset after download ticked");
                }

                RtSettings settings = (RtSettings)JsonUtils.LoadFromFile(folder.File("Setting.json"), typeof(RtSettings), false);
                Assert.Equal(RtSettings.FlashProtectionProcessPrompt, settings.FlashProtectionProcessForErase);

                using (Window window = new Window())
                {
                    Assert.True(Ui.Call(() => window.Get<ToolStripMenuItem>("toolStripMenuItem_ResetAfterDownload").Checked));
                    Assert.False(Ui.Call(() => window.Get<ToolStripMenuItem>("rememberFlashProtectionProcessForEraseToolStripMenuItem").Checked));
                }
            }
        }
    }
}
