/*
 * Windows Forms window type that adds no members, inheriting all behaviour from Form.
 */
using System.Windows.Forms;

namespace ImageTool
{
    public class SystemDataMapForm : Form
    {
    }
}
