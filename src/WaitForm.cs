/*
 * Shows a progress dialog whose title, centred note and progress bar are set by callers through
 * the three update methods.
 */
using System;
using System.Windows.Forms;

namespace ImageTool
{
	public partial class WaitForm : Form
	{
		public WaitForm()
		{
			InitializeComponent();
		}

		public void UpdateTitle(string title)
		{
			this.Text = title;
		}

		public void UpdateNote(string note)
		{
			labelNote.Text = note.Trim();
		}

		public void UpdateProgress(int progress)
		{
			int new_progress = 0;
			// ProgressBar.Value throws outside 0–100, so a value such as 150 is shown as 100 and
			// -5 as 0.
			if (progress < 0) {
				new_progress = 0;
			} else if (progress > 100) {
				new_progress = 100;
			} else {
				new_progress = progress;
			}
			progressBar.Value = new_progress;
		}
	}
}
