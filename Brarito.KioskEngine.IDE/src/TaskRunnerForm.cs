using System;
using System.Windows.Forms;

namespace Brarito.KioskEngine.IDE
{
    /// <summary>
    /// Asks for a command line; Run hands it to the owner through ProcessToRun.
    /// </summary>
    public class TaskRunnerForm : Form
    {
        private readonly TextBox m_processText = new TextBox { Dock = DockStyle.Top };
        private readonly Button m_runButton = new Button { Text = "Run", Dock = DockStyle.Bottom };

        public TaskRunnerForm()
        {
            Name = "TaskRunnerForm";
            Text = "Run";
            Height = 100;
            m_runButton.Click += (sender, args) => Run?.Invoke(this, EventArgs.Empty);
            Controls.Add(m_processText);
            Controls.Add(m_runButton);
        }

        public event EventHandler Run;

        public string ProcessToRun
        {
            get { return m_processText.Text; }
        }
    }
}
