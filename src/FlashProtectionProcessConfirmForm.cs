/*
 * Asks what to do with a flash whose block protection is set: try with the protection on, remove it
 * and restore it afterwards, or abort. Closing the dialog aborts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageTool
{
	/// <summary>
	/// Lays out its controls in code: a label showing the protection byte, a remember checkbox
	/// preset by the caller, and three buttons, each tied to an RtSettings action constant.
	/// Clicking a button stores its action in FollowUpAction and closes the form. The caller then
	/// reads FollowUpAction and RememberFollowUpAction.
	/// </summary>
	public class FlashProtectionProcessConfirmForm : Form
	{
		private CheckBox checkBox_Remember;

		public int FollowUpAction { get; private set; }

		public bool RememberFollowUpAction
		{
			get { return checkBox_Remember.Checked; }
		}

		public FlashProtectionProcessConfirmForm(Form owner, byte protection, bool remember)
		{
			// Because this is set before any control exists, the value read afterwards is Abort
			// unless a button overwrites it.
			FollowUpAction = RtSettings.FlashProtectionProcessAbort;

			this.Owner = owner;
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Flash block protection";
			this.ClientSize = new Size(420, 150);

			Label label = new Label();
			label.Location = new Point(12, 12);
			label.Size = new Size(396, 50);
			// X2 pads to two uppercase hex digits, so a protection byte of 28 shows as 0x1C.
			label.Text = String.Format("Flash block protection detected, protection register value 0x{0:X2}.\nHow to continue?", protection);
			this.Controls.Add(label);

			checkBox_Remember = new CheckBox();
			checkBox_Remember.Location = new Point(12, 68);
			checkBox_Remember.Size = new Size(396, 22);
			checkBox_Remember.Text = "Remember my choice";
			checkBox_Remember.Checked = remember;
			this.Controls.Add(checkBox_Remember);

			// The buttons are 124 px wide and start 136 px apart, leaving 12 px gaps; the last one
			// ends at 408, which leaves a 12 px margin in the 420 px client area.
			AddButton("Try with protection", 12, RtSettings.FlashProtectionProcessTry);
			AddButton("Unlock and restore", 148, RtSettings.FlashProtectionProcessUnlock);
			AddButton("Abort", 284, RtSettings.FlashProtectionProcessAbort);
		}

		private void AddButton(string text, int x, int action)
		{
			Button button = new Button();
			button.Location = new Point(x, 104);
			button.Size = new Size(124, 30);
			button.Text = text;
			// Each AddButton call captures its own action value, so every button reports its own
			// choice.
			button.Click += (sender, e) =>
			{
				FollowUpAction = action;
				// Closing a modal form this way sets DialogResult to Cancel whichever button was
				// pressed, so callers must read FollowUpAction instead of DialogResult.
				this.Close();
			};
			this.Controls.Add(button);
		}
	}
}
