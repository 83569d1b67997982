using System;
using System.Windows.Forms;

namespace Brarito.KioskEngine.IDE
{
    /// <summary>
    /// The engine's development window; its output pane shows what scripts write with kernel.logf.
    /// </summary>
    public class IdeMainForm : Form
    {
        private static IdeMainForm s_instance;
        private readonly TextBox m_outputWindow = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };

        public IdeMainForm()
        {
            Name = "IdeMainForm";
            Text = "Kiosk Engine IDE";
            Controls.Add(m_outputWindow);
            s_instance = this;
        }

        /// <summary>
        /// Appends a line to the output pane of the open window; does nothing when none is open.
        /// </summary>
        public static void LogToOutputWindow(string message)
        {
            IdeMainForm form = s_instance;
            if (form == null || form.IsDisposed)
            {
                return;
            }

            if (form.InvokeRequired)
            {
                form.BeginInvoke((Action)(() => LogToOutputWindow(message)));
                return;
            }

            form.m_outputWindow.AppendText(message + Environment.NewLine);
        }
    }
}
