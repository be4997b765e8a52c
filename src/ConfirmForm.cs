using System.Windows.Forms;
using System;

namespace ImageTool
{
    public partial class ConfirmForm : Form
    {
        string m_Message;
        int m_Timeout;
        Timer m_Timer;

        public ConfirmForm() 
        {
            InitializeComponent();
            this.FormClosing += OnClosing;
        }

        // This function can be used if you don't need
        // a Timeout for the Dialog.

        public DialogResult ShowDialog(string message, string title)
        {
            InitializeDisplay(message, title);
            return base.ShowDialog();
        }

        // This function can be used when you need a
        // Timeout for your dialogs.
        public DialogResult ShowDialog(string message, string title, int timeoutInSeconds)
        {
            InitializeDisplay(message, title, timeoutInSeconds);
            return base.ShowDialog();
        }

        // This function can be used if you don't need
        // a Timeout for the Dialog.
        public DialogResult ShowDialog(IWin32Window owner, string message, string title)
        {
            InitializeDisplay(message, title);
            return base.ShowDialog(owner);
        }

        // This function can be used when you need a
        // Timeout for your dialogs.
        public DialogResult ShowDialog(IWin32Window owner, string message, string title, int timeoutInSeconds)
        {
            InitializeDisplay(message, title, timeoutInSeconds);
            return base.ShowDialog(owner);
        }

        void InitializeDisplay(string message, string title)
        {
            m_Message = message;
            this.Text = title;
            label_Text.Text = m_Message;
        }

        void InitializeDisplay(string message, string title, int timeoutInSeconds)
        {
            m_Message = message;
            this.Text = title;
            label_Text.Text = m_Message;
            InitializeTimer(timeoutInSeconds);
        }

        void InitializeTimer(int timeoutInSeconds)
        {
            m_Timeout = timeoutInSeconds;
            if (m_Timeout > 0)
            {
                m_Timer = new Timer();
                m_Timer.Tick += new EventHandler(OnTimerTick);
                m_Timer.Interval = 1000;
                m_Timer.Enabled = true;
                m_Timer.Start();
                label_Text.Text = m_Message + "(" + m_Timeout.ToString() + ").";
            }
        }

        void OnTimerTick(object source, EventArgs args)
        {
            m_Timeout--;
            if (m_Timeout >= 0)
            {
                label_Text.Text = m_Message + " (" + m_Timeout.ToString() + ").";
            }
            if (m_Timeout <= 0)
            {
                Close();
            }
        }

        void OnClosing(object source, EventArgs args)
        {
            if (m_Timer != null)
            {
                m_Timer.Stop();
                m_Timer.Enabled = false;
            }
        }
    }
}
