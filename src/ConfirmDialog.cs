/*
 * Shows a ConfirmForm modally and returns the button the user chose, disposing the form once it
 * closes. The owner overload also centers the dialog over that window.
 */
using System.Windows.Forms;

namespace ImageTool
{
    public class ConfirmDialog
    {
        public static DialogResult Show(string message, string title)
        {
        	DialogResult result;
            using (ConfirmForm confirmform = new ConfirmForm())
            {
            	result = confirmform.ShowDialog(message, title);
            }
        	return result;
        }

        public static DialogResult Show(IWin32Window owner, string message, string title)
        {
        	DialogResult result;
            using (ConfirmForm confirmform = new ConfirmForm())
            {
                confirmform.StartPosition = FormStartPosition.CenterParent;
                result = confirmform.ShowDialog(owner, message, title);
            }
            return result;
         }
    }
}
