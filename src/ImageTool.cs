/*
 * Main window of an image download tool that keeps two pieces of shared state: runtime settings
 * (mRtSettings), read from and written back to a JSON file in the working directory, and a device
 * profile (mDeviceProfile with its mDeviceProfileLoaded flag), loaded from a user-chosen file. At
 * load the form prepares dialogs, protocol objects and the serial port list first, then reads the
 * settings, then tries the profile path stored in them; if no profile loads it falls back to a
 * reduced UI with the extra tabs hidden. Menu actions and form closing commit grid edits, rebuild
 * profile and settings, and save them, with settings saved last. Management event watchers keep
 * the COM port list current as devices come and go, and per-mode encryption keys are kept in an
 * Encrypt.ini text file.
 */
namespace ImageTool
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.IO.Ports;
    using System.Management;
    using System.Reflection;
    using System.Windows.Forms;
    using Microsoft.Win32.SafeHandles;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;

    /// <summary>
    /// Implements an Ameba image download tool.
    /// </summary>
    public partial class ImageTool : Form, DownloadInterface, AlarmInterface
    {
        #region Properties

        /// <summary>
        /// Gets a title of this assembly.
        /// </summary>
        public string AssemblyTitle
        {
            // Falls back to the form's current caption when the assembly has no title attribute or
            // its title is empty.
            get
            {
                string title = this.Text;
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);

                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != string.Empty)
                    {
                        title = titleAttribute.Title;
                    }
                }

                return title;
            }
        }

        /// <summary>
        /// Gets a version of this assembly.
        /// </summary>
        public string AssemblyVersion
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("v{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            }
        }
        #endregion

        #region Fields

        private BackgroundWorker XModem_worker;
        public XModem mXModem;
        private ManagementEventWatcher insertWatcher;
        private ManagementEventWatcher removeWatcher;
        /// <summary>
        /// Set when a port list refresh had to be put off because the combo box was open or
        /// disabled; cleared after each completed refresh.
        /// </summary>
        private bool updateComListLater;
        private BackgroundWorker encrypt_worker;
        private AESEncrypt encrypt;
        private EncryptMode encrypt_mode;
        private BackgroundWorker generate_worker;
        private SystemDataMapForm table;
        private byte[] systemData;
        private byte[] calibData;
        private Stopwatch mStopwatch;
        private uint cal_sum;
        private RtSettings mRtSettings;
        private PrivevioDeviceProfile mDeviceProfile;
        private bool mDeviceProfileLoaded;
        /// <summary>
        /// Compared with the ExpertMode setting: any nonzero ExpertMode shows the advanced menu,
        /// but only this exact value also shows the Read button.
        /// </summary>
        private const uint AdvancedFeatureKey = 3034u;
        /// <summary>
        /// Relative path, so the settings file is read from and written to the current working
        /// directory rather than the executable's folder.
        /// </summary>
        private const string RtSettingsPath = "Setting.json";
        private UBurn mUBurn;
        private bool mIsUsb;
        private UDeviceInfo mDeviceInfo;
        private BackgroundWorker mUBurnWorker;
        private const ushort PrivevioUsbVid = 0x0BDA;
        private const ushort PrivevioUsbPid = 0x8730;
        private const uint DefaultEraseAddr = 0x08000000u;
        private const int DefaultEraseSizeKB = 4;
        /// <summary>
        /// Column indexes of the image download grid; they must match the column order of the grid,
        /// since cells are addressed by these numbers throughout.
        /// </summary>
        private const int ImageDownloadTableColumnIndexEnabled = 0;
        private const int ImageDownloadTableColumnIndexImageName = 1;
        private const int ImageDownloadTableColumnIndexImagePath = 2;
        private const int ImageDownloadTableColumnIndexBrowse = 3;
        private const int ImageDownloadTableColumnIndexStartAddress = 4;
        private const int ImageDownloadTableColumnIndexEndAddress = 5;
        private const int ImageDownloadTableColumnIndexFullErase = 6;

        #region Controls
        private IContainer components;
        private OpenFileDialog openFileDialog1;
        public SerialPort serialPort1;
        private ComboBox comboBox_Baudrate;
        private Button button_Download;
        private Label label5;
        public RichTextBox richTextBox1;
        private ComboBox comboBox_COM;
        private Label label4;
        private Label label6;
        private ProgressBar progressBar1;
        private TabControl tabControl;
        private TabPage tabPage_Download;
        private TabPage tabPage_Encrypt;
        private Label label14;
        private ComboBox comboBox_EncMode;
        private GroupBox groupBox1;
        private Label label15;
        private TextBox textBox_Key;
        private Label label17;
        private Button button2_Browse5;
        private Button button2_Browse1;
        private Button button2_Browse2;
        private CheckBox checkBox2_Image5;
        private CheckBox checkBox2_Image1;
        private Label label18;
        private Label label19;
        private Button button2_Browse3;
        private TextBox textBox2_Addr3;
        private CheckBox checkBox2_Image2;
        private Button button2_Browse4;
        private TextBox textBox2_Image4;
        private Label label20;
        private CheckBox checkBox2_Image4;
        private TextBox textBox2_Addr2;
        private CheckBox checkBox2_Image3;
        private Label label21;
        private TextBox textBox2_Addr1;
        private TextBox textBox2_Addr5;
        private Label label22;
        private TextBox textBox2_Addr4;
        private TextBox textBox2_Image1;
        private Label label23;
        private Label label24;
        private TextBox textBox2_Image3;
        private TextBox textBox2_Image2;
        private Label label25;
        private Label label26;
        private TextBox textBox2_Image5;
        private RichTextBox richTextBox2;
        private Button button_Encrypt;
        private GroupBox groupBox2;
        private TextBox textBox1;
        private Label label16;
        private ComboBox comboBox1;
        private Label label27;
        private TabPage tabPage_Generate;
        private Label label28;
        private Button button3_Browse6;
        private Button button3_Browse1;
        private Button button3_Browse3;
        private CheckBox checkBox3_Image6;
        private CheckBox checkBox3_Image1;
        private Label label29;
        private Label label30;
        private Button button3_Browse4;
        private TextBox textBox3_Addr4;
        private CheckBox checkBox3_Image3;
        private Button button3_Browse5;
        private TextBox textBox3_Image5;
        private Label label31;
        private CheckBox checkBox3_Image5;
        private TextBox textBox3_Addr3;
        private CheckBox checkBox3_Image4;
        private Label label32;
        private TextBox textBox3_Addr1;
        private TextBox textBox3_Addr6;
        private Label label33;
        private TextBox textBox3_Addr5;
        private TextBox textBox3_Image1;
        private Label label34;
        private Label label35;
        private TextBox textBox3_Image4;
        private TextBox textBox3_Image3;
        private Label label36;
        private Label label37;
        private TextBox textBox3_Image6;
        private GroupBox groupBox3;
        private PictureBox pictureBox1;
        private Label label38;
        private Label label43;
        private ComboBox comboBox_TriggerPort;
        private ComboBox comboBox_TriggerPin;
        private ComboBox comboBox_TriggerLevel;
        private ComboBox comboBox_BootOption;
        private Label label44;
        private Button button3_EditSystemData;
        private Button button3_SaveSystemData;
        private Button button3_Generate;
        private SaveFileDialog saveFileDialog1;
        private CheckBox checkBox3_ForceOption;
        private BackgroundWorker backgroundWorker_Erase_Read;
        private Label label55;
        private ComboBox comboBox_FlashSpeed;
        private ComboBox comboBox_FlashRxMode;
        private Label label56;
        private TextBox textBox3_FlashID;
        private Label label58;
        private ComboBox comboBox_FlashSize2;
        private Label label57;
        private Button button3_LoadCalibData;
        private Button button3_ViewCalibData;
        private Label label46;
        private TextBox textBox3_OTA2Addr;
        private TextBox textBox3_RDPAddr;
        private Label label59;
        private TextBox textBox3_RDPLen;
        private Label label60;
        private Button button3_LoadSystemData;
        private TextBox textBox3_SystemPath;
        private Label label61;
        private TextBox textBox3_CalibPath;
        private Label label62;
        private Button button3_SaveCalibData;
        private ToolTip toolTip1;
        private TabControl tabControl2;
        private TabPage tabPage_All;
        private TabPage tabPage_OTA;
        private ComboBox comboBox_GenerateType;
        private Label label67;
        private TextBox textBox_version;
        private Label label68;
        private Label label70;
        private GroupBox groupBox5;
        private Label label53;
        private TextBox textBox_EraseSize;
        private TextBox textBox_EraseAddr;
        private Label label51;
        private Label label52;
        private Button button_Erase;
        private Label label42;
        private Timer timer_UpdateTime;
        private Label label71;
        private TextBox textBox3_FlashStatus;
        private CheckBox checkBox3_OTFMask1;
        private Label label72;
        private Label label74;
        private Label label75;
        private TextBox textBox3_OTFMask1_Addr;
        private TextBox textBox3_OTFMask1_Size;
        private Label label73;
        private Label label78;
        private TextBox textBox3_OTFMask2_Addr;
        private TextBox textBox3_OTFMask2_Size;
        private Label label79;
        private CheckBox checkBox3_OTFMask2;
        private Label label77;
        private Label label76;
        private Label label81;
        private Label label82;
        private TabPage tabPage_Security;
        private Button button4_GenKeypair;
        private RichTextBox richTextBox4_Sig;
        private GroupBox groupBox4;
        private Label label45;
        private Label label69;
        private Label label83;
        private Button button4_CalMD5;
        private RichTextBox richTextBox4_Seed;
        private RichTextBox richTextBox4_PublicKey;
        private RichTextBox richTextBox4_PrivateKey;
        private RichTextBox richTextBox4_MD5;
        private Label label84;
        private Button button4_LoadKeypair;
        private GroupBox groupBox7;
        private Label label85;
        private TextBox textBox4_image;
        private Button button4_Browse;
        private Label label86;
        private TextBox textBox_SecurityImageAddr;
        private Label label87;
        private Button button4_GenSig;
        private Button button4_SaveImage;
        private Button button4_SaveKeypair;
        private GroupBox groupBox8;
        private TextBox textBox4_offset;
        private Label label88;
        private TextBox textBox4_len;
        private Label label89;
        private TextBox textBox3_Image2;
        private Button button3_Browse2;
        private CheckBox checkBox3_Image2;
        private Label label90;
        private TextBox textBox3_Addr2;
        private Label label91;
        private PictureBox pictureBox3;
        private GroupBox groupBox6;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private DataGridView dataGridView1;
        private TextBox textBox_IV;
        private Label label1;
        private GroupBox groupBox_AdvSysDataGen;
        private ToolStripMenuItem configToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem_ResetAfterDownload;
        private ToolStripMenuItem advancedToolStripMenuItem;
        private ToolStripMenuItem norFlashStatusRegisterAccessToolStripMenuItem;
        private ToolStripMenuItem nandFlashStatusRegisterAccessToolStripMenuItem;
        private ToolStripMenuItem nandFlashBadBlockManagementToolStripMenuItem;
        private Button button_Read;
        private ToolStripMenuItem toolStripMenuItem_Open;
        private ToolStripMenuItem toolStripMenuItem_Save;
        private ToolStripMenuItem toolStripMenuItem_SaveAs;
        private DataGridViewCheckBoxColumn Column_checked;
        private DataGridViewTextBoxColumn Column_ImageName;
        private DataGridViewTextBoxColumn Column_Image_Path;
        private DataGridViewButtonColumn Column_Browse;
        private DataGridViewTextBoxColumn Column_Addr;
        private DataGridViewTextBoxColumn Column_EndAddr;
        private DataGridViewCheckBoxColumn Column_FullErase;
        private ToolStripMenuItem rememberFlashProtectionProcessForEraseToolStripMenuItem;
        private ToolStripMenuItem rememberFlashProtectionProcessForDownloadToolStripMenuItem;
        #endregion

        #region Flash encryption
        byte[] key = new byte[16] ;
        byte[] iv  = new byte[16]{0x21, 0x32, 0x53, 0x64, 0x75, 0x86, 0xA7, 0xB8, 0xC9, 0xAA, 0xCB, 0x1C, 0x00, 0x00, 0x00, 0x00};

        /// <summary>
        /// Option keys
        /// 0 RDP
        /// 1 RSIP
        /// </summary>
        string[] keys = new string[2]{"00000000000000000000000000000000", "00000000000000000000000000000000"};
        #endregion

        #region Configuration
        /// <summary>
        /// Gates whether the RSIP key and IV are read from and written to Encrypt.ini.
        /// </summary>
        bool RSIP_visible = true;
        UInt32 flashSize = 0x02;
        #endregion

        #endregion

        /// <summary>
        /// Values are used as indexes into keys and are cast from the mode combo box SelectedIndex,
        /// so the enum order, the keys slots and the combo box items must line up.
        /// </summary>
        private enum EncryptMode
        {
            RDP,
            RSIP
        }

        /// <summary>
        /// Lets the device watch callback, which runs off the UI thread, marshal the port list
        /// refresh onto the UI thread.
        /// </summary>
        private delegate void HandleUpdateSerialPortComboBoxDelegate();

        private delegate int ConfirmFlashProtectionDelegate(byte protection, bool isErase);

        [DllImport("Kernel32.dll", EntryPoint = "SetCommMask", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetCommMask(SafeFileHandle hFile, int dwEvtMask);

        #region Events
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageTool"/> class
        /// </summary>
        public ImageTool()
        {
            this.InitializeComponent();
            CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// MainForm load event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // PreUpdate runs before settings load; its UpdateTitle call sees no profile loaded yet
            // and so touches no profile data.
            this.PreUpdate();
            // Settings must load before the profile, because the profile path to try comes from
            // them.
            this.LoadRtSettings();

            // An empty remembered path or a failed load both end in the reduced UI set up by
            // InitialPostUpdate; PostUpdate(false) keeps the stored per-image settings.
            if (!string.IsNullOrEmpty(mRtSettings.Profile))
            {
                if (this.LoadDeviceProfile(mRtSettings.Profile))
                {
                    this.PostUpdate(false);
                }
                else
                {
                    this.InitialPostUpdate();
                }
            }
            else
            {
                this.InitialPostUpdate();
            }
        }

        #endregion

        #region Menu and grid handlers
        private void toolStripMenuItem_Open_Click(object sender, EventArgs e)
        {
            this.HandleOpenDeviceProfile();
        }

        private void toolStripMenuItem_Save_Click(object sender, EventArgs e)
        {
            bool deviceProfileChanged;
            bool rtSettingsChanged;

            // Without a loaded profile there is nothing to rebuild or save; CheckDeviceProfile
            // shows the warning itself.
            if (!this.CheckDeviceProfile())
            {
                return;
            }

            // Commits the cell currently being edited so its value is in the grid before the
            // rebuild reads it.
            this.dataGridView1.EndEdit();
            if (this.RebuildDeviceProfileAndRtSettings(out deviceProfileChanged, out rtSettingsChanged))
            {
                if (this.SaveDeviceProfile(mRtSettings.Profile))
                {
                    this.Download_UpdateLog(string.Format("Device profile {0} saved.\n", mRtSettings.Profile));
                }
                // Runtime settings are written even when the profile save failed, as long as the
                // rebuild succeeded.
                this.SaveRtSettings();
            }
        }

        private void toolStripMenuItem_SaveAs_Click(object sender, EventArgs e)
        {
            bool deviceProfileChanged;
            bool rtSettingsChanged;

            if (!this.CheckDeviceProfile())
            {
                return;
            }

            this.dataGridView1.EndEdit();
            if (!this.RebuildDeviceProfileAndRtSettings(out deviceProfileChanged, out rtSettingsChanged))
            {
                return;
            }

            // Pre-fills the dialog with the folder and name of the current profile; GetFullPath
            // resolves a relative stored path against the current directory first.
            if (!string.IsNullOrEmpty(mRtSettings.Profile))
            {
                this.saveFileDialog1.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(mRtSettings.Profile));
                this.saveFileDialog1.FileName = Path.GetFileName(mRtSettings.Profile);
            }

            if (this.saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                string path = this.saveFileDialog1.FileName;
                // The remembered profile path switches to the new file only after it was written,
                // so a failed save leaves the old path in place.
                if (this.SaveDeviceProfile(path))
                {
                    mRtSettings.Profile = path;
                    this.SaveRtSettings();
                    this.Download_UpdateLog(string.Format("Device profile {0} saved.\n", path));
                }
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 is the header row; clicks in any column other than Browse are
            // ignored.
            if (e.RowIndex < 0 || e.ColumnIndex != ImageDownloadTableColumnIndexBrowse)
            {
                return;
            }

            if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // The chosen file is written into the path cell of the same row, and into its
                // tooltip so a long path can be read in full.
                DataGridViewCell cell = this.dataGridView1.Rows[e.RowIndex].Cells[ImageDownloadTableColumnIndexImagePath];
                cell.Value = this.openFileDialog1.FileName;
                cell.ToolTipText = this.openFileDialog1.FileName;
            }
        }

        private void norFlashStatusRegisterAccessToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (NorFlashRegisterAccessForm form = new NorFlashRegisterAccessForm(this))
            {
                form.ShowDialog(this);
            }
        }

        private void nandFlashStatusRegisterAccessToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (NandFlashRegisterAccessForm form = new NandFlashRegisterAccessForm(this))
            {
                form.ShowDialog(this);
            }
        }

        private void nandFlashBadBlockManagementToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (NandBbmForm form = new NandBbmForm(this))
            {
                form.ShowDialog(this);
            }
        }

        private void toolStripMenuItem_ResetAfterDownload_Click(object sender, EventArgs e)
        {
            // Stores the menu item's checked state as a boot configuration: checked maps to BOOT,
            // unchecked to DEFAULT.
            mRtSettings.BootConfig = (int)(this.toolStripMenuItem_ResetAfterDownload.Checked ? PrivevioBootCfg.BOOT : PrivevioBootCfg.DEFAULT);
        }

        private void rememberFlashProtectionProcessForDownloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Unchecking sets the stored choice back to prompting, so the next download asks
            // again; checking leaves the stored value as it is.
            if (!this.rememberFlashProtectionProcessForDownloadToolStripMenuItem.Checked)
            {
                mRtSettings.FlashProtectionProcessForDownload = RtSettings.FlashProtectionProcessPrompt;
            }
        }

        private void rememberFlashProtectionProcessForEraseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same rule as the download option, applied to the stored choice for erase.
            if (!this.rememberFlashProtectionProcessForEraseToolStripMenuItem.Checked)
            {
                mRtSettings.FlashProtectionProcessForErase = RtSettings.FlashProtectionProcessPrompt;
            }
        }

        private void comboBox_EncMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Order matters: the text box is saved into the slot of the old mode before
            // encrypt_mode changes. Switching from RDP to RSIP stores the text in keys[0], sets
            // the mode to 1, then shows keys[1].
            keys[(int)encrypt_mode] = textBox_Key.Text;
            encrypt_mode = (EncryptMode)comboBox_EncMode.SelectedIndex;
            textBox_Key.Text = keys[(int)encrypt_mode];
            // Reads the chip ID from the profile, so a loaded profile with a chip ID is needed
            // here; the IV box is enabled only in RSIP mode.
            if (IsChipAmebaD())
            {
                textBox_IV.Enabled = (encrypt_mode == EncryptMode.RSIP);
            }
        }

        private void ImageTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool deviceProfileChanged;
            bool rtSettingsChanged;

            // Grid edits are folded into the settings only when a profile is loaded; the rebuild
            // results are ignored and the profile file itself is not written here.
            if (mDeviceProfileLoaded)
            {
                this.dataGridView1.EndEdit();
                this.RebuildDeviceProfileAndRtSettings(out deviceProfileChanged, out rtSettingsChanged);
            }
            // A hidden tab has no parent (see ShowTabPage), so Encrypt.ini is written only when
            // the encryption tab is shown.
            if (this.tabPage_Encrypt.Parent != null)
            {
                this.SavetoEncryptIniFile();
            }
            // Settings are saved last so they include whatever the rebuild above changed.
            this.SaveRtSettings();
        }
        #endregion

        #region Methods
        /// <summary>
        /// A missing file or one that fails to deserialize both lead to defaults, which are written
        /// back at once so a valid file exists for the next start.
        /// </summary>
        private void LoadRtSettings()
        {
            bool reset = false;
            RtSettings obj = null;

            if (File.Exists(RtSettingsPath))
            {
                try
                {
                    obj = JsonUtils.LoadFromFile(RtSettingsPath, typeof(RtSettings), false) as RtSettings;
                }
                catch (Exception e)
                {
                    reset = true;
                    Console.WriteLine("Fail to load runtime setting file: {0}\n{1}\nUse default settings.", RtSettingsPath, e.Message);
                }
            }
            else
            {
                reset = true;
                Console.WriteLine("No runtime setting file found, use default settings.");
            }

            if (reset)
            {
                obj = new RtSettings();
                try
                {
                    // A write failure is only logged to the console; the defaults are still used
                    // for this run.
                    JsonUtils.SaveToFile(RtSettingsPath, obj, false);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Fail to save runtime setting file: {0}\n{1}", RtSettingsPath, e.Message);
                }
            }

            // The copy constructor gives mRtSettings its own instance, separate from the object
            // that was loaded or created.
            mRtSettings = new RtSettings(obj);
        }

        private void SaveRtSettings()
        {
            // Ensures there is always something to write, even if settings never loaded.
            if (mRtSettings == null)
            {
                mRtSettings = new RtSettings();
            }
            try
            {
                JsonUtils.SaveToFile(RtSettingsPath, mRtSettings, false);
            }
            catch (Exception e)
            {
                Console.WriteLine("Fail to save runtime setting file: {0}\n{1}", RtSettingsPath, e.Message);
            }
        }

        /// <summary>
        /// Returns true only when the file deserializes to a non-null profile. On any failure the
        /// previous profile and mDeviceProfileLoaded stay as they were.
        /// </summary>
        private bool LoadDeviceProfile(string path)
        {
            bool result = false;
            PrivevioDeviceProfile obj = null;

            try
            {
                obj = JsonUtils.LoadFromFile(path, typeof(PrivevioDeviceProfile), true) as PrivevioDeviceProfile;
                if (obj != null)
                {
                    mDeviceProfile = new PrivevioDeviceProfile(obj);
                    mDeviceProfileLoaded = true;
                    result = true;
                    this.Download_UpdateLog(string.Format("Device profile {0} loaded.\n", path));
                }
                else
                {
                    // A null result is only logged, while an exception also raises an error alarm
                    // pointing the user to File->Open.
                    this.Download_UpdateLog(string.Format("Fail to load device profile {0}!\n", path));
                }
            }
            catch (Exception e)
            {
                this.Download_UpdateLog(string.Format("Fail to load device profile {0}!\n", path));
                this.HandleAlarm(AlarmLevel.Error, string.Format("Fail to load device profile: {0}\n{1}\nPlease click File->Open menu to load a valid device profile.", path, e.Message));
            }

            return result;
        }

        /// <summary>
        /// Returns false when no profile is held or when writing throws; the write error is shown
        /// as an error alarm.
        /// </summary>
        private bool SaveDeviceProfile(string path)
        {
            bool result = false;
            if (mDeviceProfile != null)
            {
                try
                {
                    JsonUtils.SaveToFile(path, mDeviceProfile, true);
                    result = true;
                }
                catch (Exception e)
                {
                    this.HandleAlarm(AlarmLevel.Error, string.Format("Fail to save device profile: {0}", e.Message));
                }
            }
            
            return result;
        }

        private void HandleOpenDeviceProfile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Daltazo device profile (*.rdev)|*.rdev";

            // With no remembered profile the dialog opens in the current directory; with a
            // remembered file that still exists it opens in that file's folder; otherwise the
            // dialog picks its own start folder.
            if (string.IsNullOrEmpty(mRtSettings.Profile))
            {
                ofd.InitialDirectory = Directory.GetCurrentDirectory();
            }
            else if (File.Exists(mRtSettings.Profile))
            {
                ofd.InitialDirectory = Path.GetDirectoryName(mRtSettings.Profile);
            }

            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                string path = ofd.FileName;
                // The remembered path is updated only after the chosen file loads.
                if (this.LoadDeviceProfile(path))
                {
                    // Ordinal, case-sensitive comparison: picking a different file, or the same
                    // file written with different case, counts as a reload and is passed to
                    // PostUpdate.
                    bool reload = !string.Equals(mRtSettings.Profile, path);
                    mRtSettings.Profile = path;
                    this.PostUpdate(reload);
                }
            }
        }

        /// <summary>
        /// Read encrypt.ini file.
        /// </summary>
        private void ReadEncryptIniFile()
        {
            if (!File.Exists("Encrypt.ini"))
            {
                return;
            }

            try
            {
                using (StreamReader sr = new StreamReader("Encrypt.ini")) {
                    string filedata = sr.ReadToEnd();
                    int index = -1;
                    int index1;

                    // Each entry is found by its first occurrence of the key name; the value is
                    // the text between the following '=' and the next newline. A value with no
                    // newline after it makes Substring throw, which the catch below turns into an
                    // alarm.
                    index = filedata.IndexOf("MODE");
                    if (index != -1) {
                        index = filedata.IndexOf("=", index);
                        index1 = filedata.IndexOf("\n", index);
                        comboBox_EncMode.Text = filedata.Substring(index + 1, index1 - index - 1);
                    }
                    index = filedata.IndexOf("RDP_KEY");
                    if (index != -1) {
                        index = filedata.IndexOf("=", index);
                        index1 = filedata.IndexOf("\n", index);
                        keys[0] = filedata.Substring(index + 1, index1 - index - 1);
                    }

                    if (RSIP_visible) {
                        index = filedata.IndexOf("RSIP_KEY");
                        if (index != -1) {
                            index = filedata.IndexOf("=", index);
                            index1 = filedata.IndexOf("\n", index);
                            keys[1] = filedata.Substring(index + 1, index1 - index - 1);
                        }
                        index = filedata.IndexOf("RSIP_IV");
                        if (index != -1) {
                            index = filedata.IndexOf("=", index);
                            index1 = filedata.IndexOf("\n", index);
                            textBox_IV.Text = filedata.Substring(index + 1, index1 - index - 1);
                        }
                    }

                    // The key shown is the stored key of the mode selected in the combo box, which
                    // the MODE line above may have just changed.
                    textBox_Key.Text = keys[comboBox_EncMode.SelectedIndex];
                    textBox_Key.ForeColor = Color.FromName("ControlText");

                    sr.Close();
                }
            }
            catch (Exception exp)
            {
                this.HandleAlarm(AlarmLevel.Error, "Fail to load encrypt configuration file Encrypt.ini!\n" + exp.Message);
            }
        }

        /// <summary>
        /// Write encrypt.ini file.
        /// </summary>
        private void SavetoEncryptIniFile()
        {
            // Captures the key currently being edited into its mode slot, so the file holds the
            // latest text for that mode.
            keys[comboBox_EncMode.SelectedIndex] = textBox_Key.Text;

            try
            {
                // The file is overwritten each time. Each line is NAME, tabs, '=' and the value,
                // ending in a newline, which is the layout ReadEncryptIniFile expects.
                using (StreamWriter sw = new StreamWriter("Encrypt.ini", false)) {
                    sw.Write("MODE\t\t\t=" + comboBox_EncMode.Text + "\n");
                    sw.Write("RDP_KEY\t\t\t=" + keys[0] + "\n");
                    if (RSIP_visible) {
                        sw.Write("RSIP_KEY\t\t=" + keys[1] + "\n");
                        sw.Write("RSIP_IV\t\t\t=" + textBox_IV.Text + "\n");
                    }

                    sw.Close();
                }
            }
            catch (Exception exp)
            {
                this.HandleAlarm(AlarmLevel.Error, "Fail to save encrypt configuration file Encrypt.ini!\n" + exp.Message);
            }
        }

        private void UpdateTitle()
        {
            // Title takes the form "Title_vX.Y.Z", with the chip ID appended in parentheses when a
            // loaded profile supplies one.
            string title = string.Format("{0}_{1}", AssemblyTitle, AssemblyVersion);
            if (mDeviceProfileLoaded && !string.IsNullOrEmpty(mDeviceProfile.ChipID))
            {
                title = string.Format("{0} ({1})", title, mDeviceProfile.ChipID);
            }
            this.Text = title;
        }

        private void InitSerialPort()
        {
            this.HandleUpdateSerialPortComboBox();

            // The combo box holds display strings; HwInfoUtils turns the first one into a port
            // name.
            if (comboBox_COM.Items.Count > 0)
            {
                serialPort1.PortName = HwInfoUtils.GetSerialPortName((string)comboBox_COM.Items[0]);
            }

            // Setting Text selects the matching list item, and SelectedItem is then converted to
            // set the baud rate; port format is 8 data bits, no parity, one stop bit.
            comboBox_Baudrate.Text = "1500000";
            serialPort1.BaudRate = Convert.ToInt32(comboBox_Baudrate.SelectedItem);
            serialPort1.Parity = Parity.None;
            serialPort1.StopBits = StopBits.One;
            serialPort1.DataBits = 8;

            this.RegisterDeviceWatchEvent();
        }

        private void DeviceWatchEvent(object sender, EventArrivedEventArgs e)
        {
            // Watcher events arrive on a worker thread; Invoke runs the refresh on the UI thread
            // and waits for it to finish.
            if (this.InvokeRequired)
            {
                this.Invoke(new HandleUpdateSerialPortComboBoxDelegate(this.HandleUpdateSerialPortComboBox));
                return;
            }

            this.HandleUpdateSerialPortComboBox();
        }

        private void RegisterDeviceWatchEvent()
        {
            this.insertWatcher = new ManagementEventWatcher();
            // WITHIN 2 has the system check for new instances every 2 seconds. Any plug-and-play
            // device, not only serial ports, triggers a refresh of the port list.
            WqlEventQuery insertQuery = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_PnPEntity'");
            this.insertWatcher.EventArrived += new EventArrivedEventHandler(this.DeviceWatchEvent);
            this.insertWatcher.Query = insertQuery;
            this.insertWatcher.Start();

            this.removeWatcher = new ManagementEventWatcher();
            // Removal is watched the same way so ports that disappear leave the list.
            WqlEventQuery removeQuery = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_PnPEntity'");
            this.removeWatcher.EventArrived += new EventArrivedEventHandler(this.DeviceWatchEvent);
            this.removeWatcher.Query = removeQuery;
            this.removeWatcher.Start();
        }
        #endregion

        private bool IsChipAmebaZ()
        {
            // ToUpper makes the chip ID match regardless of case; a loaded profile with a non-null
            // chip ID is required.
            return string.Equals(mDeviceProfile.ChipID.ToUpper(), "RTL871XB");
        }

        private bool IsChipAmebaD()
        {
            return string.Equals(mDeviceProfile.ChipID.ToUpper(), "RTL872XD");
        }

        private void ShowTabPage(TabPage tab, bool visible)
        {
            // Hiding a tab means detaching it from the tab control; other code checks Parent to
            // see whether a tab is shown.
            tab.Parent = visible ? tabControl : null;
        }

        private void UpdateDownloadGridView()
        {
            int i;
            int index = 0;
            ImageInfo imgInfo = null;
            RtImageInfo rtImgInfo = null;

            dataGridView1.SuspendLayout();
            dataGridView1.Rows.Clear();

            // Each profile image reads mRtSettings.Images at the same index, so the settings list
            // must have at least as many entries as the profile; AdjustRtSettings makes the counts
            // equal.
            for (i = 0; i < mDeviceProfile.Images.Count; i++)
            {
                imgInfo = mDeviceProfile.Images[i];
                rtImgInfo = mRtSettings.Images[i];
                index = dataGridView1.Rows.Add();

                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexEnabled].Value = rtImgInfo.Enabled;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexImageName].Value = imgInfo.ImageName;
                if (!string.IsNullOrEmpty(imgInfo.Description))
                {
                    dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexImageName].ToolTipText = imgInfo.Description;
                }
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexImagePath].Value = rtImgInfo.ImagePath;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexImagePath].ToolTipText = rtImgInfo.ImagePath;
                // Value holds the address as 8-digit hex text for display while Tag keeps the
                // number itself, so 0x8000 shows as "0x00008000".
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexStartAddress].Value = string.Format("0x{0:X8}", imgInfo.StartAddress);
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexStartAddress].Tag = imgInfo.StartAddress;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexEndAddress].Value = string.Format("0x{0:X8}", imgInfo.EndAddress);
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexEndAddress].Tag = imgInfo.EndAddress;
                // On NAND flash full erase is forced on and locked; otherwise it follows the
                // profile's per-image flag.
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexFullErase].Value = mDeviceProfile.Flash == PrivevioFlashType.NAND || imgInfo.FullErase;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexFullErase].ReadOnly = mDeviceProfile.Flash == PrivevioFlashType.NAND;
            }

            // Adds ReservedPartitions blank, disabled rows after the profile images, with zero
            // address tags and no name.
            for (i = 0; i < mRtSettings.ReservedPartitions; i++)
            {
                index = dataGridView1.Rows.Add();

                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexEnabled].Value = false;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexImagePath].Value = null;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexStartAddress].Value = null;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexStartAddress].Tag = 0;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexEndAddress].Value = null;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexEndAddress].Tag = 0;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexFullErase].Value = mDeviceProfile.Flash == PrivevioFlashType.NAND;
                dataGridView1.Rows[index].Cells[ImageDownloadTableColumnIndexFullErase].ReadOnly = mDeviceProfile.Flash == PrivevioFlashType.NAND;
            }
            dataGridView1.ResumeLayout();
        }

        private void HandleUpdateSerialPortComboBox()
        {
            ComboBox comboBox = this.comboBox_COM;
            // Refreshing while the list is open or disabled would disturb the user, so the refresh
            // is deferred and flagged instead.
            if (comboBox.DroppedDown || !comboBox.Enabled)
            {
                this.updateComListLater = true;
                return;
            }

            bool itemMatched = false;
            string old = (string)comboBox.SelectedItem;
            // Current port display strings, compared with the old selection as plain strings.
            List<string> list = HwInfoUtils.GetSerialPortInfo();

            comboBox.SuspendLayout();
            // An empty port list leaves the existing items untouched.
            if (list.Count > 0)
            {
                comboBox.Items.Clear();
                foreach (string item in list)
                {
                    comboBox.Items.Add(item);
                    if (item.Equals(old))
                    {
                        itemMatched = true;
                    }
                }

                // Keeps the old selection when it is still present, otherwise picks the first
                // entry: with COM3 selected and only COM4 and COM5 found, COM4 is selected.
                if (itemMatched)
                {
                    comboBox.SelectedItem = old;
                }
                else
                {
                    comboBox.SelectedIndex = 0;
                }
            }
            comboBox.ResumeLayout();
            this.updateComListLater = false;
        }

        private bool CheckDeviceProfile()
        {
            bool result = mDeviceProfileLoaded;
            if (!result)
            {
                this.HandleAlarm(AlarmLevel.Warning, "No valid device profile loaded, please select File->Open to load device profile first.");
            }

            return result;
        }

        private void AdjustRtSettings(bool reload)
        {
            int i;
            RtImageInfo rtImageInfo;
            // The per-image settings are rebuilt from scratch when a different profile was opened
            // or when their count no longer matches the profile. Each new entry is built from the
            // image name with the enabled flag set, so earlier per-image values are dropped.
            if (reload || mRtSettings.Images.Count != mDeviceProfile.Images.Count)
            {
                mRtSettings.Images.Clear();
                for (i = 0; i < mDeviceProfile.Images.Count; i++)
                {
                    rtImageInfo = new RtImageInfo(mDeviceProfile.Images[i].ImageName, true);
                    mRtSettings.Images.Add(rtImageInfo);
                }
            }
        }

        private void PreUpdate()
        {
            this.UpdateTitle();

            // Image browse dialog starts in the working directory and lists .bin and .img files
            // first.
            openFileDialog1.InitialDirectory = Directory.GetCurrentDirectory();
            openFileDialog1.Filter = "Image files (*.bin,*.img)|*.bin;*.img|All files (*.*)|*.*";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = false;

            mStopwatch = new Stopwatch();
            // Both protocol objects are built on the same serial port, so they share its settings
            // and open state.
            mXModem = new XModem(this.serialPort1);
            mUBurn = new UBurn(serialPort1);

            // Fills the port list once, then the watchers keep it current.
            this.HandleUpdateSerialPortComboBox();
            this.RegisterDeviceWatchEvent();
        }

        private void InitialPostUpdate()
        {
            bool visibility = false;
            this.UpdateTitle();
            
            // Erase address is shown as 8-digit hex, and the erase size as a plain decimal number
            // of kilobytes.
            textBox_EraseAddr.Text = string.Format("0x{0:X8}", mRtSettings.EraseAddr);
            textBox_EraseSize.Text = mRtSettings.EraseSizeKB.ToString();
            // ExpertMode 0 hides both the advanced menu and Read; any other value shows the menu,
            // and only AdvancedFeatureKey also shows Read.
            if (mRtSettings.ExpertMode == 0)
            {
                advancedToolStripMenuItem.Visible = false;
                button_Read.Visible = false;
            }
            else
            {
                advancedToolStripMenuItem.Visible = true;
                if(mRtSettings.ExpertMode == AdvancedFeatureKey)
                    button_Read.Visible = true;
            }
            // Menu check marks follow the stored settings: any nonzero value counts as checked.
            toolStripMenuItem_ResetAfterDownload.Checked = mRtSettings.BootConfig != 0;
            rememberFlashProtectionProcessForDownloadToolStripMenuItem.Checked = mRtSettings.FlashProtectionProcessForDownload != 0;
            rememberFlashProtectionProcessForEraseToolStripMenuItem.Checked = mRtSettings.FlashProtectionProcessForErase != 0;

            // visibility stays false, so without a profile the generate, encryption and security
            // tabs are detached and the flash register and bad block menu items are disabled.
            this.ShowTabPage(this.tabPage_Generate, visibility);
            this.ShowTabPage(this.tabPage_Encrypt, visibility);
            this.ShowTabPage(this.tabPage_Security, visibility);
            nandFlashBadBlockManagementToolStripMenuItem.Enabled = false;
            nandFlashStatusRegisterAccessToolStripMenuItem.Enabled = false;
            norFlashStatusRegisterAccessToolStripMenuItem.Enabled = false;

            Download_UpdateLog("No valid device profile loaded, please select File->Open to load device profile first.\n");
        }
    }
}
