/*
 * Shows an alarm as a modal message box captioned with the level name. When called off the UI
 * thread, it first moves the call onto the owner's thread.
 */
using System.Windows.Forms;

namespace ImageTool
{
    public static class AlarmUtils
    {
        public static void HandleAlarm(IWin32Window owner, AlarmLevel level, string text)
        {
            Control control = owner as Control;
            if (control != null && control.InvokeRequired)
            {
                // Invoke is synchronous, so the calling thread waits until the user dismisses the
                // box.
                control.Invoke(new MethodInvoker(() => HandleAlarm(owner, level, text)));
                return;
            }

            // Any level other than Warning or Error falls through to the information icon.
            MessageBoxIcon icon = MessageBoxIcon.Information;
            if (level == AlarmLevel.Warning)
            {
                icon = MessageBoxIcon.Warning;
            }
            else if (level == AlarmLevel.Error)
            {
                icon = MessageBoxIcon.Error;
            }
            MessageBox.Show(owner, text, level.ToString(), MessageBoxButtons.OK, icon);
        }

        public static void HandleAlarm(IWin32Window owner, AlarmLevel level, string format, params object[] args)
        {
            HandleAlarm(owner, level, string.Format(format, args));
        }
    }
}
