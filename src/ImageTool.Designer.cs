namespace ImageTool
{
    /// <summary>
    /// The designer part of the main window: creates the controls the window's code uses.
    /// </summary>
    public partial class ImageTool
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the window's controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Open = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.configToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_ResetAfterDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.rememberFlashProtectionProcessForDownloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rememberFlashProtectionProcessForEraseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.norFlashStatusRegisterAccessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nandFlashStatusRegisterAccessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nandFlashBadBlockManagementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage_Download = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBox_COM = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBox_Baudrate = new System.Windows.Forms.ComboBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column_checked = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column_ImageName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Image_Path = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Browse = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Column_Addr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_EndAddr = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_FullErase = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.button_Download = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label42 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.textBox_EraseAddr = new System.Windows.Forms.TextBox();
            this.label52 = new System.Windows.Forms.Label();
            this.textBox_EraseSize = new System.Windows.Forms.TextBox();
            this.button_Erase = new System.Windows.Forms.Button();
            this.button_Read = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.tabPage_Encrypt = new System.Windows.Forms.TabPage();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBox_EncMode = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.textBox_Key = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_IV = new System.Windows.Forms.TextBox();
            this.tabPage_Generate = new System.Windows.Forms.TabPage();
            this.label67 = new System.Windows.Forms.Label();
            this.comboBox_GenerateType = new System.Windows.Forms.ComboBox();
            this.groupBox_AdvSysDataGen = new System.Windows.Forms.GroupBox();
            this.tabPage_Security = new System.Windows.Forms.TabPage();
            this.label86 = new System.Windows.Forms.Label();
            this.textBox_SecurityImageAddr = new System.Windows.Forms.TextBox();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.backgroundWorker_Erase_Read = new System.ComponentModel.BackgroundWorker();
            this.timer_UpdateTime = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage_Download.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tabPage_Encrypt.SuspendLayout();
            this.tabPage_Generate.SuspendLayout();
            this.tabPage_Security.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.fileToolStripMenuItem,
                this.configToolStripMenuItem,
                this.advancedToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(820, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripMenuItem_Open,
                this.toolStripMenuItem_Save,
                this.toolStripMenuItem_SaveAs});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "File";
            // 
            // toolStripMenuItem_Open
            // 
            this.toolStripMenuItem_Open.Name = "toolStripMenuItem_Open";
            this.toolStripMenuItem_Open.Text = "Open...";
            this.toolStripMenuItem_Open.Click += new System.EventHandler(this.toolStripMenuItem_Open_Click);
            // 
            // toolStripMenuItem_Save
            // 
            this.toolStripMenuItem_Save.Name = "toolStripMenuItem_Save";
            this.toolStripMenuItem_Save.Text = "Save";
            this.toolStripMenuItem_Save.Click += new System.EventHandler(this.toolStripMenuItem_Save_Click);
            // 
            // toolStripMenuItem_SaveAs
            // 
            this.toolStripMenuItem_SaveAs.Name = "toolStripMenuItem_SaveAs";
            this.toolStripMenuItem_SaveAs.Text = "Save As...";
            this.toolStripMenuItem_SaveAs.Click += new System.EventHandler(this.toolStripMenuItem_SaveAs_Click);
            // 
            // configToolStripMenuItem
            // 
            this.configToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripMenuItem_ResetAfterDownload,
                this.rememberFlashProtectionProcessForDownloadToolStripMenuItem,
                this.rememberFlashProtectionProcessForEraseToolStripMenuItem});
            this.configToolStripMenuItem.Name = "configToolStripMenuItem";
            this.configToolStripMenuItem.Text = "Config";
            // 
            // toolStripMenuItem_ResetAfterDownload
            // 
            this.toolStripMenuItem_ResetAfterDownload.CheckOnClick = true;
            this.toolStripMenuItem_ResetAfterDownload.Name = "toolStripMenuItem_ResetAfterDownload";
            this.toolStripMenuItem_ResetAfterDownload.Text = "Reset after download";
            this.toolStripMenuItem_ResetAfterDownload.Click += new System.EventHandler(this.toolStripMenuItem_ResetAfterDownload_Click);
            // 
            // rememberFlashProtectionProcessForDownloadToolStripMenuItem
            // 
            this.rememberFlashProtectionProcessForDownloadToolStripMenuItem.CheckOnClick = true;
            this.rememberFlashProtectionProcessForDownloadToolStripMenuItem.Name = "rememberFlashProtectionProcessForDownloadToolStripMenuItem";
            this.rememberFlashProtectionProcessForDownloadToolStripMenuItem.Text = "Remember flash protection process for download";
            this.rememberFlashProtectionProcessForDownloadToolStripMenuItem.Click += new System.EventHandler(this.rememberFlashProtectionProcessForDownloadToolStripMenuItem_Click);
            // 
            // rememberFlashProtectionProcessForEraseToolStripMenuItem
            // 
            this.rememberFlashProtectionProcessForEraseToolStripMenuItem.CheckOnClick = true;
            this.rememberFlashProtectionProcessForEraseToolStripMenuItem.Name = "rememberFlashProtectionProcessForEraseToolStripMenuItem";
            this.rememberFlashProtectionProcessForEraseToolStripMenuItem.Text = "Remember flash protection process for erase";
            this.rememberFlashProtectionProcessForEraseToolStripMenuItem.Click += new System.EventHandler(this.rememberFlashProtectionProcessForEraseToolStripMenuItem_Click);
            // 
            // advancedToolStripMenuItem
            // 
            this.advancedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.norFlashStatusRegisterAccessToolStripMenuItem,
                this.nandFlashStatusRegisterAccessToolStripMenuItem,
                this.nandFlashBadBlockManagementToolStripMenuItem});
            this.advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
            this.advancedToolStripMenuItem.Text = "Advanced";
            // 
            // norFlashStatusRegisterAccessToolStripMenuItem
            // 
            this.norFlashStatusRegisterAccessToolStripMenuItem.Name = "norFlashStatusRegisterAccessToolStripMenuItem";
            this.norFlashStatusRegisterAccessToolStripMenuItem.Text = "NOR flash status register access";
            this.norFlashStatusRegisterAccessToolStripMenuItem.Click += new System.EventHandler(this.norFlashStatusRegisterAccessToolStripMenuItem_Click);
            // 
            // nandFlashStatusRegisterAccessToolStripMenuItem
            // 
            this.nandFlashStatusRegisterAccessToolStripMenuItem.Name = "nandFlashStatusRegisterAccessToolStripMenuItem";
            this.nandFlashStatusRegisterAccessToolStripMenuItem.Text = "NAND flash status register access";
            this.nandFlashStatusRegisterAccessToolStripMenuItem.Click += new System.EventHandler(this.nandFlashStatusRegisterAccessToolStripMenuItem_Click);
            // 
            // nandFlashBadBlockManagementToolStripMenuItem
            // 
            this.nandFlashBadBlockManagementToolStripMenuItem.Name = "nandFlashBadBlockManagementToolStripMenuItem";
            this.nandFlashBadBlockManagementToolStripMenuItem.Text = "NAND flash bad block management";
            this.nandFlashBadBlockManagementToolStripMenuItem.Click += new System.EventHandler(this.nandFlashBadBlockManagementToolStripMenuItem_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPage_Download);
            this.tabControl.Controls.Add(this.tabPage_Encrypt);
            this.tabControl.Controls.Add(this.tabPage_Generate);
            this.tabControl.Controls.Add(this.tabPage_Security);
            this.tabControl.Location = new System.Drawing.Point(6, 30);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(808, 604);
            this.tabControl.TabIndex = 1;
            // 
            // tabPage_Download
            // 
            this.tabPage_Download.Controls.Add(this.label5);
            this.tabPage_Download.Controls.Add(this.comboBox_COM);
            this.tabPage_Download.Controls.Add(this.label6);
            this.tabPage_Download.Controls.Add(this.comboBox_Baudrate);
            this.tabPage_Download.Controls.Add(this.dataGridView1);
            this.tabPage_Download.Controls.Add(this.button_Download);
            this.tabPage_Download.Controls.Add(this.label4);
            this.tabPage_Download.Controls.Add(this.progressBar1);
            this.tabPage_Download.Controls.Add(this.label42);
            this.tabPage_Download.Controls.Add(this.label51);
            this.tabPage_Download.Controls.Add(this.textBox_EraseAddr);
            this.tabPage_Download.Controls.Add(this.label52);
            this.tabPage_Download.Controls.Add(this.textBox_EraseSize);
            this.tabPage_Download.Controls.Add(this.button_Erase);
            this.tabPage_Download.Controls.Add(this.button_Read);
            this.tabPage_Download.Controls.Add(this.richTextBox1);
            this.tabPage_Download.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Download.Name = "tabPage_Download";
            this.tabPage_Download.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Download.Size = new System.Drawing.Size(800, 578);
            this.tabPage_Download.TabIndex = 0;
            this.tabPage_Download.Text = "Download";
            this.tabPage_Download.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 14);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "COM:";
            // 
            // comboBox_COM
            // 
            this.comboBox_COM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_COM.Location = new System.Drawing.Point(60, 10);
            this.comboBox_COM.Name = "comboBox_COM";
            this.comboBox_COM.Size = new System.Drawing.Size(300, 21);
            this.comboBox_COM.TabIndex = 1;
            this.comboBox_COM.SelectedIndexChanged += new System.EventHandler(this.comboBox_COM_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(380, 14);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Baudrate:";
            // 
            // comboBox_Baudrate
            // 
            this.comboBox_Baudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Baudrate.Items.AddRange(new object[] {
                "9600",
                "19200",
                "38400",
                "57600",
                "115200",
                "230400",
                "460800",
                "921600",
                "1000000",
                "1500000",
                "2000000"});
            this.comboBox_Baudrate.Location = new System.Drawing.Point(450, 10);
            this.comboBox_Baudrate.Name = "comboBox_Baudrate";
            this.comboBox_Baudrate.Size = new System.Drawing.Size(120, 21);
            this.comboBox_Baudrate.TabIndex = 3;
            this.comboBox_Baudrate.SelectedIndex = 9;
            this.comboBox_Baudrate.SelectedIndexChanged += new System.EventHandler(this.comboBox_Baudrate_SelectedIndexChanged);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.Column_checked,
                this.Column_ImageName,
                this.Column_Image_Path,
                this.Column_Browse,
                this.Column_Addr,
                this.Column_EndAddr,
                this.Column_FullErase});
            this.dataGridView1.Location = new System.Drawing.Point(10, 42);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(780, 230);
            this.dataGridView1.TabIndex = 4;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            // 
            // Column_checked
            // 
            this.Column_checked.HeaderText = "";
            this.Column_checked.Name = "Column_checked";
            this.Column_checked.Width = 30;
            // 
            // Column_ImageName
            // 
            this.Column_ImageName.HeaderText = "Image";
            this.Column_ImageName.Name = "Column_ImageName";
            this.Column_ImageName.Width = 110;
            // 
            // Column_Image_Path
            // 
            this.Column_Image_Path.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column_Image_Path.HeaderText = "Path";
            this.Column_Image_Path.Name = "Column_Image_Path";
            // 
            // Column_Browse
            // 
            this.Column_Browse.HeaderText = "";
            this.Column_Browse.Name = "Column_Browse";
            this.Column_Browse.Text = "Browse";
            this.Column_Browse.UseColumnTextForButtonValue = true;
            this.Column_Browse.Width = 60;
            // 
            // Column_Addr
            // 
            this.Column_Addr.HeaderText = "Start address";
            this.Column_Addr.Name = "Column_Addr";
            this.Column_Addr.Width = 95;
            // 
            // Column_EndAddr
            // 
            this.Column_EndAddr.HeaderText = "End address";
            this.Column_EndAddr.Name = "Column_EndAddr";
            this.Column_EndAddr.Width = 95;
            // 
            // Column_FullErase
            // 
            this.Column_FullErase.HeaderText = "Full erase";
            this.Column_FullErase.Name = "Column_FullErase";
            this.Column_FullErase.Width = 65;
            // 
            // button_Download
            // 
            this.button_Download.Location = new System.Drawing.Point(10, 282);
            this.button_Download.Name = "button_Download";
            this.button_Download.Size = new System.Drawing.Size(100, 26);
            this.button_Download.TabIndex = 5;
            this.button_Download.Text = "Download";
            this.button_Download.UseVisualStyleBackColor = true;
            this.button_Download.Click += new System.EventHandler(this.button_Start_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(120, 288);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Progress:";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(235, 284);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(470, 22);
            this.progressBar1.TabIndex = 7;
            // 
            // label42
            // 
            this.label42.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(715, 288);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(55, 13);
            this.label42.TabIndex = 8;
            this.label42.Text = "00:00.000";
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(10, 324);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(48, 13);
            this.label51.TabIndex = 9;
            this.label51.Text = "Address:";
            // 
            // textBox_EraseAddr
            // 
            this.textBox_EraseAddr.Location = new System.Drawing.Point(70, 320);
            this.textBox_EraseAddr.Name = "textBox_EraseAddr";
            this.textBox_EraseAddr.Size = new System.Drawing.Size(100, 20);
            this.textBox_EraseAddr.TabIndex = 10;
            this.textBox_EraseAddr.LostFocus += new System.EventHandler(this.textBox_EraseAddr_LostFocus);
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(185, 324);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(55, 13);
            this.label52.TabIndex = 11;
            this.label52.Text = "Size (KB):";
            // 
            // textBox_EraseSize
            // 
            this.textBox_EraseSize.Location = new System.Drawing.Point(250, 320);
            this.textBox_EraseSize.Name = "textBox_EraseSize";
            this.textBox_EraseSize.Size = new System.Drawing.Size(70, 20);
            this.textBox_EraseSize.TabIndex = 12;
            // 
            // button_Erase
            // 
            this.button_Erase.Location = new System.Drawing.Point(335, 317);
            this.button_Erase.Name = "button_Erase";
            this.button_Erase.Size = new System.Drawing.Size(80, 26);
            this.button_Erase.TabIndex = 13;
            this.button_Erase.Text = "Erase";
            this.button_Erase.UseVisualStyleBackColor = true;
            this.button_Erase.Click += new System.EventHandler(this.button_Erase_Click);
            // 
            // button_Read
            // 
            this.button_Read.Location = new System.Drawing.Point(425, 317);
            this.button_Read.Name = "button_Read";
            this.button_Read.Size = new System.Drawing.Size(80, 26);
            this.button_Read.TabIndex = 14;
            this.button_Read.Text = "Read";
            this.button_Read.UseVisualStyleBackColor = true;
            this.button_Read.Visible = false;
            this.button_Read.Click += new System.EventHandler(this.button_Read_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Location = new System.Drawing.Point(10, 354);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(780, 214);
            this.richTextBox1.TabIndex = 15;
            this.richTextBox1.Text = "";
            this.richTextBox1.TextChanged += new System.EventHandler(this.richTextBox1_TextChanged);
            // 
            // tabPage_Encrypt
            // 
            this.tabPage_Encrypt.Controls.Add(this.label14);
            this.tabPage_Encrypt.Controls.Add(this.comboBox_EncMode);
            this.tabPage_Encrypt.Controls.Add(this.label15);
            this.tabPage_Encrypt.Controls.Add(this.textBox_Key);
            this.tabPage_Encrypt.Controls.Add(this.label1);
            this.tabPage_Encrypt.Controls.Add(this.textBox_IV);
            this.tabPage_Encrypt.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Encrypt.Name = "tabPage_Encrypt";
            this.tabPage_Encrypt.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Encrypt.Size = new System.Drawing.Size(800, 578);
            this.tabPage_Encrypt.TabIndex = 1;
            this.tabPage_Encrypt.Text = "Encrypt";
            this.tabPage_Encrypt.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(10, 14);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(37, 13);
            this.label14.TabIndex = 0;
            this.label14.Text = "Mode:";
            // 
            // comboBox_EncMode
            // 
            this.comboBox_EncMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_EncMode.Items.AddRange(new object[] {
                "RDP",
                "RSIP"});
            this.comboBox_EncMode.Location = new System.Drawing.Point(60, 10);
            this.comboBox_EncMode.Name = "comboBox_EncMode";
            this.comboBox_EncMode.Size = new System.Drawing.Size(120, 21);
            this.comboBox_EncMode.TabIndex = 1;
            this.comboBox_EncMode.SelectedIndex = 0;
            this.comboBox_EncMode.SelectedIndexChanged += new System.EventHandler(this.comboBox_EncMode_SelectedIndexChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(10, 46);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(28, 13);
            this.label15.TabIndex = 2;
            this.label15.Text = "Key:";
            // 
            // textBox_Key
            // 
            this.textBox_Key.Location = new System.Drawing.Point(60, 42);
            this.textBox_Key.Name = "textBox_Key";
            this.textBox_Key.Size = new System.Drawing.Size(300, 20);
            this.textBox_Key.TabIndex = 3;
            this.textBox_Key.Text = "00000000000000000000000000000000";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 78);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(20, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "IV:";
            // 
            // textBox_IV
            // 
            this.textBox_IV.Location = new System.Drawing.Point(60, 74);
            this.textBox_IV.Name = "textBox_IV";
            this.textBox_IV.Size = new System.Drawing.Size(300, 20);
            this.textBox_IV.TabIndex = 5;
            // 
            // tabPage_Generate
            // 
            this.tabPage_Generate.Controls.Add(this.label67);
            this.tabPage_Generate.Controls.Add(this.comboBox_GenerateType);
            this.tabPage_Generate.Controls.Add(this.groupBox_AdvSysDataGen);
            this.tabPage_Generate.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Generate.Name = "tabPage_Generate";
            this.tabPage_Generate.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Generate.Size = new System.Drawing.Size(800, 578);
            this.tabPage_Generate.TabIndex = 2;
            this.tabPage_Generate.Text = "Generate";
            this.tabPage_Generate.UseVisualStyleBackColor = true;
            // 
            // label67
            // 
            this.label67.AutoSize = true;
            this.label67.Location = new System.Drawing.Point(10, 14);
            this.label67.Name = "label67";
            this.label67.Size = new System.Drawing.Size(34, 13);
            this.label67.TabIndex = 0;
            this.label67.Text = "Type:";
            // 
            // comboBox_GenerateType
            // 
            this.comboBox_GenerateType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_GenerateType.Items.AddRange(new object[] {
                "All",
                "OTA"});
            this.comboBox_GenerateType.Location = new System.Drawing.Point(60, 10);
            this.comboBox_GenerateType.Name = "comboBox_GenerateType";
            this.comboBox_GenerateType.Size = new System.Drawing.Size(120, 21);
            this.comboBox_GenerateType.TabIndex = 1;
            this.comboBox_GenerateType.SelectedIndex = 0;
            // 
            // groupBox_AdvSysDataGen
            // 
            this.groupBox_AdvSysDataGen.Location = new System.Drawing.Point(10, 44);
            this.groupBox_AdvSysDataGen.Name = "groupBox_AdvSysDataGen";
            this.groupBox_AdvSysDataGen.Size = new System.Drawing.Size(780, 120);
            this.groupBox_AdvSysDataGen.TabIndex = 2;
            this.groupBox_AdvSysDataGen.TabStop = false;
            this.groupBox_AdvSysDataGen.Text = "Advanced system data";
            // 
            // tabPage_Security
            // 
            this.tabPage_Security.Controls.Add(this.label86);
            this.tabPage_Security.Controls.Add(this.textBox_SecurityImageAddr);
            this.tabPage_Security.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Security.Name = "tabPage_Security";
            this.tabPage_Security.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Security.Size = new System.Drawing.Size(800, 578);
            this.tabPage_Security.TabIndex = 3;
            this.tabPage_Security.Text = "Security";
            this.tabPage_Security.UseVisualStyleBackColor = true;
            // 
            // label86
            // 
            this.label86.AutoSize = true;
            this.label86.Location = new System.Drawing.Point(10, 14);
            this.label86.Name = "label86";
            this.label86.Size = new System.Drawing.Size(80, 13);
            this.label86.TabIndex = 0;
            this.label86.Text = "Image address:";
            // 
            // textBox_SecurityImageAddr
            // 
            this.textBox_SecurityImageAddr.Location = new System.Drawing.Point(100, 10);
            this.textBox_SecurityImageAddr.Name = "textBox_SecurityImageAddr";
            this.textBox_SecurityImageAddr.Size = new System.Drawing.Size(100, 20);
            this.textBox_SecurityImageAddr.TabIndex = 1;
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 1500000;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Title = "Select image file";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "rdev";
            this.saveFileDialog1.Filter = "Daltazo device profile (*.rdev)|*.rdev";
            this.saveFileDialog1.Title = "Save device profile as";
            // 
            // backgroundWorker_Erase_Read
            // 
            this.backgroundWorker_Erase_Read.WorkerSupportsCancellation = true;
            this.backgroundWorker_Erase_Read.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Erase_Read_DoWork);
            this.backgroundWorker_Erase_Read.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_Erase_Read_RunWorkerCompleted);
            // 
            // timer_UpdateTime
            // 
            this.timer_UpdateTime.Interval = 100;
            this.timer_UpdateTime.Tick += new System.EventHandler(this.timer_UpdateTime_Tick);
            // 
            // ImageTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(820, 640);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "ImageTool";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ImageTool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageTool_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tabPage_Download.ResumeLayout(false);
            this.tabPage_Download.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tabPage_Encrypt.ResumeLayout(false);
            this.tabPage_Encrypt.PerformLayout();
            this.tabPage_Generate.ResumeLayout(false);
            this.tabPage_Generate.PerformLayout();
            this.tabPage_Security.ResumeLayout(false);
            this.tabPage_Security.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
