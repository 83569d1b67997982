using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Brarito.KioskEngine.IDE
{
    /// <summary>
    /// Lists the running processes; Kill asks the owner to end the selected ones.
    /// </summary>
    public class TaskManagerForm : Form
    {
        private readonly ListView m_processList = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
        private readonly Button m_killButton = new Button { Text = "End Process", Dock = DockStyle.Bottom };

        public TaskManagerForm()
        {
            Name = "TaskManagerForm";
            Text = "Task Manager";
            m_processList.Columns.Add("Name", 200);
            m_processList.Columns.Add("PID", 80);
            m_processList.Columns.Add("Memory", 100);
            m_killButton.Click += (sender, args) => Kill?.Invoke(this, EventArgs.Empty);
            Controls.Add(m_processList);
            Controls.Add(m_killButton);
            Load += (sender, args) => RefreshList();
        }

        public event EventHandler Kill;

        /// <summary>
        /// Names of processes left out of the list, compared without case.
        /// </summary>
        public List<string> ProcessNamesToIgnore { get; set; } = new List<string>();

        public IEnumerable<Process> SelectedProcesses
        {
            get { return m_processList.SelectedItems.Cast<ListViewItem>().Select(item => (Process)item.Tag); }
        }

        public void RefreshList()
        {
            m_processList.BeginUpdate();
            m_processList.Items.Clear();
            foreach (Process process in Process.GetProcesses().OrderBy(p => p.ProcessName))
            {
                if (ProcessNamesToIgnore.Any(name => string.Equals(name, process.ProcessName, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                var item = new ListViewItem(new[] { process.ProcessName, process.Id.ToString(), $"{process.WorkingSet64 / 1000L:#,###}K" }) { Tag = process };
                m_processList.Items.Add(item);
            }
            m_processList.EndUpdate();
        }
    }
}
