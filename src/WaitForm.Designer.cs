using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ImageTool
{
	public partial class WaitForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label labelNote;
		private System.Windows.Forms.ProgressBar progressBar;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.labelNote = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.labelNote, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.progressBar, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 6);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(395, 90);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// labelNote
			// 
			this.labelNote.AutoSize = true;
			this.labelNote.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelNote.Location = new System.Drawing.Point(3, 0);
			this.labelNote.Name = "labelNote";
			this.labelNote.Size = new System.Drawing.Size(389, 59);
			this.labelNote.TabIndex = 0;
			this.labelNote.Text = "Loading ……";
			this.labelNote.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// progressBar
			// 
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressBar.Location = new System.Drawing.Point(3, 62);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(389, 25);
			this.progressBar.Step = 1;
			this.progressBar.TabIndex = 1;
			// 
			// WaitForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(407, 102);
			this.ControlBox = false;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new System.Drawing.Font("宋体", 9F);
			this.Name = "WaitForm";
			this.Padding = new System.Windows.Forms.Padding(6);
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Please wait ...";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
