namespace ImageTool
{
    partial class NandBbmForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Scan = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label_Luns = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label_Targets = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label_OobSize = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label_Capacity = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label_BlockSize = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label_PageSize = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label_Model = new System.Windows.Forms.Label();
            this.label_Mfg = new System.Windows.Forms.Label();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.Column_Check = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column_BlockNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page0 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page13 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page15 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page16 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page17 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page18 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page19 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page20 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page21 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page22 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page23 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page24 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page25 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page26 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page27 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page28 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page29 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page30 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page31 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page32 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page33 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page34 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page35 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page36 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page37 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page38 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page39 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page40 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page41 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page42 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page43 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page44 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page45 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page46 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page47 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page48 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page49 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page50 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page51 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page52 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page53 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page54 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page55 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page56 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page57 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page58 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page59 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page60 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page61 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page62 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Page63 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button_MarkGood = new System.Windows.Forms.Button();
            this.button_MarkBad = new System.Windows.Forms.Button();
            this.checkBox_CheckWeakBlocks = new System.Windows.Forms.CheckBox();
            this.backgroundWorker_Scan = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker_Mark = new System.ComponentModel.BackgroundWorker();
            this.checkBox_ShowBadAndWeakBlocksOnly = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // button_Scan
            // 
            this.button_Scan.Location = new System.Drawing.Point(12, 12);
            this.button_Scan.Name = "button_Scan";
            this.button_Scan.Size = new System.Drawing.Size(75, 60);
            this.button_Scan.TabIndex = 0;
            this.button_Scan.Text = "Scan";
            this.button_Scan.UseVisualStyleBackColor = true;
            this.button_Scan.Click += new System.EventHandler(this.button_Scan_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(219, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "Model";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(71, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "Manufacture";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label_Luns);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label_Targets);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label_OobSize);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label_Capacity);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label_BlockSize);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label_PageSize);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label_Model);
            this.groupBox1.Controls.Add(this.label_Mfg);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(110, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1542, 60);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Basic NAND Flash Info";
            // 
            // label_Luns
            // 
            this.label_Luns.BackColor = System.Drawing.SystemColors.Window;
            this.label_Luns.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_Luns.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Luns.Location = new System.Drawing.Point(1223, 25);
            this.label_Luns.Name = "label_Luns";
            this.label_Luns.Size = new System.Drawing.Size(80, 23);
            this.label_Luns.TabIndex = 16;
            this.label_Luns.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(1188, 30);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(29, 12);
            this.label9.TabIndex = 15;
            this.label9.Text = "Luns";
            // 
            // label_Targets
            // 
            this.label_Targets.BackColor = System.Drawing.SystemColors.Window;
            this.label_Targets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_Targets.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Targets.Location = new System.Drawing.Point(1370, 25);
            this.label_Targets.Name = "label_Targets";
            this.label_Targets.Size = new System.Drawing.Size(80, 23);
            this.label_Targets.TabIndex = 14;
            this.label_Targets.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(1317, 30);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(47, 12);
            this.label8.TabIndex = 13;
            this.label8.Text = "Targets";
            // 
            // label_OobSize
            // 
            this.label_OobSize.BackColor = System.Drawing.SystemColors.Window;
            this.label_OobSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_OobSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_OobSize.Location = new System.Drawing.Point(889, 25);
            this.label_OobSize.Name = "label_OobSize";
            this.label_OobSize.Size = new System.Drawing.Size(80, 23);
            this.label_OobSize.TabIndex = 12;
            this.label_OobSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(782, 30);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 12);
            this.label4.TabIndex = 11;
            this.label4.Text = "OOB Size (Byte)";
            // 
            // label_Capacity
            // 
            this.label_Capacity.BackColor = System.Drawing.SystemColors.Window;
            this.label_Capacity.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_Capacity.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Capacity.Location = new System.Drawing.Point(485, 25);
            this.label_Capacity.Name = "label_Capacity";
            this.label_Capacity.Size = new System.Drawing.Size(80, 23);
            this.label_Capacity.TabIndex = 10;
            this.label_Capacity.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(394, 30);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(83, 12);
            this.label7.TabIndex = 9;
            this.label7.Text = "Capacity (MB)";
            // 
            // label_BlockSize
            // 
            this.label_BlockSize.BackColor = System.Drawing.SystemColors.Window;
            this.label_BlockSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_BlockSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_BlockSize.Location = new System.Drawing.Point(1091, 25);
            this.label_BlockSize.Name = "label_BlockSize";
            this.label_BlockSize.Size = new System.Drawing.Size(80, 23);
            this.label_BlockSize.TabIndex = 8;
            this.label_BlockSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(984, 30);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(95, 12);
            this.label5.TabIndex = 7;
            this.label5.Text = "Block Size (KB)";
            // 
            // label_PageSize
            // 
            this.label_PageSize.BackColor = System.Drawing.SystemColors.Window;
            this.label_PageSize.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_PageSize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_PageSize.Location = new System.Drawing.Point(687, 25);
            this.label_PageSize.Name = "label_PageSize";
            this.label_PageSize.Size = new System.Drawing.Size(80, 23);
            this.label_PageSize.TabIndex = 6;
            this.label_PageSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(580, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(101, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "Page Size (Byte)";
            // 
            // label_Model
            // 
            this.label_Model.BackColor = System.Drawing.SystemColors.Window;
            this.label_Model.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_Model.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Model.Location = new System.Drawing.Point(260, 25);
            this.label_Model.Name = "label_Model";
            this.label_Model.Size = new System.Drawing.Size(120, 23);
            this.label_Model.TabIndex = 4;
            this.label_Model.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_Mfg
            // 
            this.label_Mfg.BackColor = System.Drawing.SystemColors.Window;
            this.label_Mfg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_Mfg.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Mfg.Location = new System.Drawing.Point(85, 25);
            this.label_Mfg.Name = "label_Mfg";
            this.label_Mfg.Size = new System.Drawing.Size(120, 23);
            this.label_Mfg.TabIndex = 3;
            this.label_Mfg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Check,
            this.Column_BlockNum,
            this.Column_Page0,
            this.Column_Page1,
            this.Column_Page2,
            this.Column_Page3,
            this.Column_Page4,
            this.Column_Page5,
            this.Column_Page6,
            this.Column_Page7,
            this.Column_Page8,
            this.Column_Page9,
            this.Column_Page10,
            this.Column_Page11,
            this.Column_Page12,
            this.Column_Page13,
            this.Column_Page14,
            this.Column_Page15,
            this.Column_Page16,
            this.Column_Page17,
            this.Column_Page18,
            this.Column_Page19,
            this.Column_Page20,
            this.Column_Page21,
            this.Column_Page22,
            this.Column_Page23,
            this.Column_Page24,
            this.Column_Page25,
            this.Column_Page26,
            this.Column_Page27,
            this.Column_Page28,
            this.Column_Page29,
            this.Column_Page30,
            this.Column_Page31,
            this.Column_Page32,
            this.Column_Page33,
            this.Column_Page34,
            this.Column_Page35,
            this.Column_Page36,
            this.Column_Page37,
            this.Column_Page38,
            this.Column_Page39,
            this.Column_Page40,
            this.Column_Page41,
            this.Column_Page42,
            this.Column_Page43,
            this.Column_Page44,
            this.Column_Page45,
            this.Column_Page46,
            this.Column_Page47,
            this.Column_Page48,
            this.Column_Page49,
            this.Column_Page50,
            this.Column_Page51,
            this.Column_Page52,
            this.Column_Page53,
            this.Column_Page54,
            this.Column_Page55,
            this.Column_Page56,
            this.Column_Page57,
            this.Column_Page58,
            this.Column_Page59,
            this.Column_Page60,
            this.Column_Page61,
            this.Column_Page62,
            this.Column_Page63});
            this.dataGridView.Location = new System.Drawing.Point(12, 107);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.RowTemplate.Height = 23;
            this.dataGridView.ShowCellToolTips = false;
            this.dataGridView.Size = new System.Drawing.Size(1640, 482);
            this.dataGridView.TabIndex = 4;
            this.dataGridView.TabStop = false;
            // 
            // Column_Check
            // 
            this.Column_Check.HeaderText = "";
            this.Column_Check.Name = "Column_Check";
            this.Column_Check.Width = 32;
            // 
            // Column_BlockNum
            // 
            this.Column_BlockNum.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column_BlockNum.HeaderText = "Address (Page - Block)";
            this.Column_BlockNum.Name = "Column_BlockNum";
            this.Column_BlockNum.ReadOnly = true;
            // 
            // Column_Page0
            // 
            this.Column_Page0.HeaderText = "0";
            this.Column_Page0.Name = "Column_Page0";
            this.Column_Page0.ReadOnly = true;
            this.Column_Page0.Width = 22;
            // 
            // Column_Page1
            // 
            this.Column_Page1.HeaderText = "1";
            this.Column_Page1.Name = "Column_Page1";
            this.Column_Page1.ReadOnly = true;
            this.Column_Page1.Width = 22;
            // 
            // Column_Page2
            // 
            this.Column_Page2.HeaderText = "2";
            this.Column_Page2.Name = "Column_Page2";
            this.Column_Page2.ReadOnly = true;
            this.Column_Page2.Width = 22;
            // 
            // Column_Page3
            // 
            this.Column_Page3.HeaderText = "3";
            this.Column_Page3.Name = "Column_Page3";
            this.Column_Page3.ReadOnly = true;
            this.Column_Page3.Width = 22;
            // 
            // Column_Page4
            // 
            this.Column_Page4.HeaderText = "4";
            this.Column_Page4.Name = "Column_Page4";
            this.Column_Page4.ReadOnly = true;
            this.Column_Page4.Width = 22;
            // 
            // Column_Page5
            // 
            this.Column_Page5.HeaderText = "5";
            this.Column_Page5.Name = "Column_Page5";
            this.Column_Page5.ReadOnly = true;
            this.Column_Page5.Width = 22;
            // 
            // Column_Page6
            // 
            this.Column_Page6.HeaderText = "6";
            this.Column_Page6.Name = "Column_Page6";
            this.Column_Page6.ReadOnly = true;
            this.Column_Page6.Width = 22;
            // 
            // Column_Page7
            // 
            this.Column_Page7.HeaderText = "7";
            this.Column_Page7.Name = "Column_Page7";
            this.Column_Page7.ReadOnly = true;
            this.Column_Page7.Width = 22;
            // 
            // Column_Page8
            // 
            this.Column_Page8.HeaderText = "8";
            this.Column_Page8.Name = "Column_Page8";
            this.Column_Page8.ReadOnly = true;
            this.Column_Page8.Width = 22;
            // 
            // Column_Page9
            // 
            this.Column_Page9.HeaderText = "9";
            this.Column_Page9.Name = "Column_Page9";
            this.Column_Page9.ReadOnly = true;
            this.Column_Page9.Width = 22;
            // 
            // Column_Page10
            // 
            this.Column_Page10.HeaderText = "10";
            this.Column_Page10.Name = "Column_Page10";
            this.Column_Page10.ReadOnly = true;
            this.Column_Page10.Width = 22;
            // 
            // Column_Page11
            // 
            this.Column_Page11.HeaderText = "11";
            this.Column_Page11.Name = "Column_Page11";
            this.Column_Page11.ReadOnly = true;
            this.Column_Page11.Width = 22;
            // 
            // Column_Page12
            // 
            this.Column_Page12.HeaderText = "12";
            this.Column_Page12.Name = "Column_Page12";
            this.Column_Page12.ReadOnly = true;
            this.Column_Page12.Width = 22;
            // 
            // Column_Page13
            // 
            this.Column_Page13.HeaderText = "13";
            this.Column_Page13.Name = "Column_Page13";
            this.Column_Page13.ReadOnly = true;
            this.Column_Page13.Width = 22;
            // 
            // Column_Page14
            // 
            this.Column_Page14.HeaderText = "14";
            this.Column_Page14.Name = "Column_Page14";
            this.Column_Page14.ReadOnly = true;
            this.Column_Page14.Width = 22;
            // 
            // Column_Page15
            // 
            this.Column_Page15.HeaderText = "15";
            this.Column_Page15.Name = "Column_Page15";
            this.Column_Page15.ReadOnly = true;
            this.Column_Page15.Width = 22;
            // 
            // Column_Page16
            // 
            this.Column_Page16.HeaderText = "16";
            this.Column_Page16.Name = "Column_Page16";
            this.Column_Page16.ReadOnly = true;
            this.Column_Page16.Width = 22;
            // 
            // Column_Page17
            // 
            this.Column_Page17.HeaderText = "17";
            this.Column_Page17.Name = "Column_Page17";
            this.Column_Page17.ReadOnly = true;
            this.Column_Page17.Width = 22;
            // 
            // Column_Page18
            // 
            this.Column_Page18.HeaderText = "18";
            this.Column_Page18.Name = "Column_Page18";
            this.Column_Page18.ReadOnly = true;
            this.Column_Page18.Width = 22;
            // 
            // Column_Page19
            // 
            this.Column_Page19.HeaderText = "19";
            this.Column_Page19.Name = "Column_Page19";
            this.Column_Page19.ReadOnly = true;
            this.Column_Page19.Width = 22;
            // 
            // Column_Page20
            // 
            this.Column_Page20.HeaderText = "20";
            this.Column_Page20.Name = "Column_Page20";
            this.Column_Page20.ReadOnly = true;
            this.Column_Page20.Width = 22;
            // 
            // Column_Page21
            // 
            this.Column_Page21.HeaderText = "21";
            this.Column_Page21.Name = "Column_Page21";
            this.Column_Page21.ReadOnly = true;
            this.Column_Page21.Width = 22;
            // 
            // Column_Page22
            // 
            this.Column_Page22.HeaderText = "22";
            this.Column_Page22.Name = "Column_Page22";
            this.Column_Page22.ReadOnly = true;
            this.Column_Page22.Width = 22;
            // 
            // Column_Page23
            // 
            this.Column_Page23.HeaderText = "23";
            this.Column_Page23.Name = "Column_Page23";
            this.Column_Page23.ReadOnly = true;
            this.Column_Page23.Width = 22;
            // 
            // Column_Page24
            // 
            this.Column_Page24.HeaderText = "24";
            this.Column_Page24.Name = "Column_Page24";
            this.Column_Page24.ReadOnly = true;
            this.Column_Page24.Width = 22;
            // 
            // Column_Page25
            // 
            this.Column_Page25.HeaderText = "25";
            this.Column_Page25.Name = "Column_Page25";
            this.Column_Page25.ReadOnly = true;
            this.Column_Page25.Width = 22;
            // 
            // Column_Page26
            // 
            this.Column_Page26.HeaderText = "26";
            this.Column_Page26.Name = "Column_Page26";
            this.Column_Page26.ReadOnly = true;
            this.Column_Page26.Width = 22;
            // 
            // Column_Page27
            // 
            this.Column_Page27.HeaderText = "27";
            this.Column_Page27.Name = "Column_Page27";
            this.Column_Page27.ReadOnly = true;
            this.Column_Page27.Width = 22;
            // 
            // Column_Page28
            // 
            this.Column_Page28.HeaderText = "28";
            this.Column_Page28.Name = "Column_Page28";
            this.Column_Page28.ReadOnly = true;
            this.Column_Page28.Width = 22;
            // 
            // Column_Page29
            // 
            this.Column_Page29.HeaderText = "29";
            this.Column_Page29.Name = "Column_Page29";
            this.Column_Page29.ReadOnly = true;
            this.Column_Page29.Width = 22;
            // 
            // Column_Page30
            // 
            this.Column_Page30.HeaderText = "30";
            this.Column_Page30.Name = "Column_Page30";
            this.Column_Page30.ReadOnly = true;
            this.Column_Page30.Width = 22;
            // 
            // Column_Page31
            // 
            this.Column_Page31.HeaderText = "31";
            this.Column_Page31.Name = "Column_Page31";
            this.Column_Page31.ReadOnly = true;
            this.Column_Page31.Width = 22;
            // 
            // Column_Page32
            // 
            this.Column_Page32.HeaderText = "32";
            this.Column_Page32.Name = "Column_Page32";
            this.Column_Page32.ReadOnly = true;
            this.Column_Page32.Width = 22;
            // 
            // Column_Page33
            // 
            this.Column_Page33.HeaderText = "33";
            this.Column_Page33.Name = "Column_Page33";
            this.Column_Page33.ReadOnly = true;
            this.Column_Page33.Width = 22;
            // 
            // Column_Page34
            // 
            this.Column_Page34.HeaderText = "34";
            this.Column_Page34.Name = "Column_Page34";
            this.Column_Page34.ReadOnly = true;
            this.Column_Page34.Width = 22;
            // 
            // Column_Page35
            // 
            this.Column_Page35.HeaderText = "35";
            this.Column_Page35.Name = "Column_Page35";
            this.Column_Page35.ReadOnly = true;
            this.Column_Page35.Width = 22;
            // 
            // Column_Page36
            // 
            this.Column_Page36.HeaderText = "36";
            this.Column_Page36.Name = "Column_Page36";
            this.Column_Page36.ReadOnly = true;
            this.Column_Page36.Width = 22;
            // 
            // Column_Page37
            // 
            this.Column_Page37.HeaderText = "37";
            this.Column_Page37.Name = "Column_Page37";
            this.Column_Page37.ReadOnly = true;
            this.Column_Page37.Width = 22;
            // 
            // Column_Page38
            // 
            this.Column_Page38.HeaderText = "38";
            this.Column_Page38.Name = "Column_Page38";
            this.Column_Page38.ReadOnly = true;
            this.Column_Page38.Width = 22;
            // 
            // Column_Page39
            // 
            this.Column_Page39.HeaderText = "39";
            this.Column_Page39.Name = "Column_Page39";
            this.Column_Page39.ReadOnly = true;
            this.Column_Page39.Width = 22;
            // 
            // Column_Page40
            // 
            this.Column_Page40.HeaderText = "40";
            this.Column_Page40.Name = "Column_Page40";
            this.Column_Page40.ReadOnly = true;
            this.Column_Page40.Width = 22;
            // 
            // Column_Page41
            // 
            this.Column_Page41.HeaderText = "41";
            this.Column_Page41.Name = "Column_Page41";
            this.Column_Page41.ReadOnly = true;
            this.Column_Page41.Width = 22;
            // 
            // Column_Page42
            // 
            this.Column_Page42.HeaderText = "42";
            this.Column_Page42.Name = "Column_Page42";
            this.Column_Page42.ReadOnly = true;
            this.Column_Page42.Width = 22;
            // 
            // Column_Page43
            // 
            this.Column_Page43.HeaderText = "43";
            this.Column_Page43.Name = "Column_Page43";
            this.Column_Page43.ReadOnly = true;
            this.Column_Page43.Width = 22;
            // 
            // Column_Page44
            // 
            this.Column_Page44.HeaderText = "44";
            this.Column_Page44.Name = "Column_Page44";
            this.Column_Page44.ReadOnly = true;
            this.Column_Page44.Width = 22;
            // 
            // Column_Page45
            // 
            this.Column_Page45.HeaderText = "45";
            this.Column_Page45.Name = "Column_Page45";
            this.Column_Page45.ReadOnly = true;
            this.Column_Page45.Width = 22;
            // 
            // Column_Page46
            // 
            this.Column_Page46.HeaderText = "46";
            this.Column_Page46.Name = "Column_Page46";
            this.Column_Page46.ReadOnly = true;
            this.Column_Page46.Width = 22;
            // 
            // Column_Page47
            // 
            this.Column_Page47.HeaderText = "47";
            this.Column_Page47.Name = "Column_Page47";
            this.Column_Page47.ReadOnly = true;
            this.Column_Page47.Width = 22;
            // 
            // Column_Page48
            // 
            this.Column_Page48.HeaderText = "48";
            this.Column_Page48.Name = "Column_Page48";
            this.Column_Page48.ReadOnly = true;
            this.Column_Page48.Width = 22;
            // 
            // Column_Page49
            // 
            this.Column_Page49.HeaderText = "49";
            this.Column_Page49.Name = "Column_Page49";
            this.Column_Page49.ReadOnly = true;
            this.Column_Page49.Width = 22;
            // 
            // Column_Page50
            // 
            this.Column_Page50.HeaderText = "50";
            this.Column_Page50.Name = "Column_Page50";
            this.Column_Page50.ReadOnly = true;
            this.Column_Page50.Width = 22;
            // 
            // Column_Page51
            // 
            this.Column_Page51.HeaderText = "51";
            this.Column_Page51.Name = "Column_Page51";
            this.Column_Page51.ReadOnly = true;
            this.Column_Page51.Width = 22;
            // 
            // Column_Page52
            // 
            this.Column_Page52.HeaderText = "52";
            this.Column_Page52.Name = "Column_Page52";
            this.Column_Page52.ReadOnly = true;
            this.Column_Page52.Width = 22;
            // 
            // Column_Page53
            // 
            this.Column_Page53.HeaderText = "53";
            this.Column_Page53.Name = "Column_Page53";
            this.Column_Page53.ReadOnly = true;
            this.Column_Page53.Width = 22;
            // 
            // Column_Page54
            // 
            this.Column_Page54.HeaderText = "54";
            this.Column_Page54.Name = "Column_Page54";
            this.Column_Page54.ReadOnly = true;
            this.Column_Page54.Width = 22;
            // 
            // Column_Page55
            // 
            this.Column_Page55.HeaderText = "55";
            this.Column_Page55.Name = "Column_Page55";
            this.Column_Page55.ReadOnly = true;
            this.Column_Page55.Width = 22;
            // 
            // Column_Page56
            // 
            this.Column_Page56.HeaderText = "56";
            this.Column_Page56.Name = "Column_Page56";
            this.Column_Page56.ReadOnly = true;
            this.Column_Page56.Width = 22;
            // 
            // Column_Page57
            // 
            this.Column_Page57.HeaderText = "57";
            this.Column_Page57.Name = "Column_Page57";
            this.Column_Page57.ReadOnly = true;
            this.Column_Page57.Width = 22;
            // 
            // Column_Page58
            // 
            this.Column_Page58.HeaderText = "58";
            this.Column_Page58.Name = "Column_Page58";
            this.Column_Page58.ReadOnly = true;
            this.Column_Page58.Width = 22;
            // 
            // Column_Page59
            // 
            this.Column_Page59.HeaderText = "59";
            this.Column_Page59.Name = "Column_Page59";
            this.Column_Page59.ReadOnly = true;
            this.Column_Page59.Width = 22;
            // 
            // Column_Page60
            // 
            this.Column_Page60.HeaderText = "60";
            this.Column_Page60.Name = "Column_Page60";
            this.Column_Page60.ReadOnly = true;
            this.Column_Page60.Width = 22;
            // 
            // Column_Page61
            // 
            this.Column_Page61.HeaderText = "61";
            this.Column_Page61.Name = "Column_Page61";
            this.Column_Page61.ReadOnly = true;
            this.Column_Page61.Width = 22;
            // 
            // Column_Page62
            // 
            this.Column_Page62.HeaderText = "62";
            this.Column_Page62.Name = "Column_Page62";
            this.Column_Page62.ReadOnly = true;
            this.Column_Page62.Width = 22;
            // 
            // Column_Page63
            // 
            this.Column_Page63.HeaderText = "63";
            this.Column_Page63.Name = "Column_Page63";
            this.Column_Page63.ReadOnly = true;
            this.Column_Page63.Width = 22;
            // 
            // button_MarkGood
            // 
            this.button_MarkGood.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_MarkGood.Location = new System.Drawing.Point(1413, 77);
            this.button_MarkGood.Name = "button_MarkGood";
            this.button_MarkGood.Size = new System.Drawing.Size(104, 23);
            this.button_MarkGood.TabIndex = 5;
            this.button_MarkGood.Text = "Mark Good";
            this.button_MarkGood.UseVisualStyleBackColor = true;
            this.button_MarkGood.Click += new System.EventHandler(this.button_MarkGood_Click);
            // 
            // button_MarkBad
            // 
            this.button_MarkBad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_MarkBad.Location = new System.Drawing.Point(1536, 77);
            this.button_MarkBad.Name = "button_MarkBad";
            this.button_MarkBad.Size = new System.Drawing.Size(104, 23);
            this.button_MarkBad.TabIndex = 6;
            this.button_MarkBad.Text = "Mark Bad";
            this.button_MarkBad.UseVisualStyleBackColor = true;
            this.button_MarkBad.Click += new System.EventHandler(this.button_MarkBad_Click);
            // 
            // checkBox_CheckWeakBlocks
            // 
            this.checkBox_CheckWeakBlocks.AutoSize = true;
            this.checkBox_CheckWeakBlocks.Location = new System.Drawing.Point(13, 84);
            this.checkBox_CheckWeakBlocks.Name = "checkBox_CheckWeakBlocks";
            this.checkBox_CheckWeakBlocks.Size = new System.Drawing.Size(126, 16);
            this.checkBox_CheckWeakBlocks.TabIndex = 7;
            this.checkBox_CheckWeakBlocks.Text = "Check Weak Blocks";
            this.checkBox_CheckWeakBlocks.UseVisualStyleBackColor = true;
            // 
            // backgroundWorker_Scan
            // 
            this.backgroundWorker_Scan.WorkerSupportsCancellation = true;
            this.backgroundWorker_Scan.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Scan_DoWork);
            this.backgroundWorker_Scan.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_Scan_RunWorkerCompleted);
            // 
            // backgroundWorker_Mark
            // 
            this.backgroundWorker_Mark.WorkerSupportsCancellation = true;
            this.backgroundWorker_Mark.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Mark_DoWork);
            this.backgroundWorker_Mark.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_Mark_RunWorkerCompleted);
            // 
            // checkBox_ShowBadAndWeakBlocksOnly
            // 
            this.checkBox_ShowBadAndWeakBlocksOnly.AutoSize = true;
            this.checkBox_ShowBadAndWeakBlocksOnly.Location = new System.Drawing.Point(165, 84);
            this.checkBox_ShowBadAndWeakBlocksOnly.Name = "checkBox_ShowBadAndWeakBlocksOnly";
            this.checkBox_ShowBadAndWeakBlocksOnly.Size = new System.Drawing.Size(174, 16);
            this.checkBox_ShowBadAndWeakBlocksOnly.TabIndex = 8;
            this.checkBox_ShowBadAndWeakBlocksOnly.Text = "Show Bad/Weak Blocks Only";
            this.checkBox_ShowBadAndWeakBlocksOnly.UseVisualStyleBackColor = true;
            this.checkBox_ShowBadAndWeakBlocksOnly.CheckedChanged += new System.EventHandler(this.checkBox_ShowBadAndWeakBlocksOnly_CheckedChanged);
            // 
            // NandBbmForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1664, 601);
            this.Controls.Add(this.checkBox_ShowBadAndWeakBlocksOnly);
            this.Controls.Add(this.checkBox_CheckWeakBlocks);
            this.Controls.Add(this.button_MarkBad);
            this.Controls.Add(this.button_MarkGood);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_Scan);
            this.MinimumSize = new System.Drawing.Size(1680, 640);
            this.Name = "NandBbmForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NAND Flash Bad Block Management";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NandBbmForm_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_Scan;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label_Mfg;
        private System.Windows.Forms.Label label_Model;
        private System.Windows.Forms.Label label_PageSize;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label_BlockSize;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label_Capacity;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Button button_MarkGood;
        private System.Windows.Forms.Button button_MarkBad;
        private System.Windows.Forms.CheckBox checkBox_CheckWeakBlocks;
        private System.Windows.Forms.Label label_OobSize;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label_Targets;
        private System.Windows.Forms.Label label8;
        private System.ComponentModel.BackgroundWorker backgroundWorker_Scan;
        private System.ComponentModel.BackgroundWorker backgroundWorker_Mark;
        private System.Windows.Forms.CheckBox checkBox_ShowBadAndWeakBlocksOnly;
        private System.Windows.Forms.Label label_Luns;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column_Check;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_BlockNum;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page0;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page6;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page7;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page9;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page10;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page11;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page12;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page13;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page14;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page15;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page16;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page17;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page18;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page19;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page20;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page21;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page22;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page23;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page24;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page25;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page26;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page27;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page28;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page29;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page30;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page31;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page32;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page33;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page34;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page35;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page36;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page37;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page38;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page39;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page40;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page41;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page42;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page43;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page44;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page45;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page46;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page47;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page48;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page49;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page50;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page51;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page52;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page53;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page54;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page55;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page56;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page57;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page58;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page59;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page60;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page61;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page62;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Page63;
    }
}
