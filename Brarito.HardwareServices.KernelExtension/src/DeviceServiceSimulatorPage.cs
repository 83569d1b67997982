/*
 * Gives a preferences page for the device service simulator: three checkboxes mirror connection,
 * card reader and tamper flags on DeviceServiceClientHelperSimulator.Instance. LoadValues copies
 * the singleton's flags into the boxes, and each CheckedChanged handler writes a box straight
 * back, so changes apply at once.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Brarito.HardwareServices.KernelExtension
{
    public class DeviceServiceSimulatorPage : UserControl, IPreferencePageHost
    {
        private IContainer components = null;
        private CheckBox cbServiceConnected;
        private CheckBox cbCardReaderConnected;
        private CheckBox cbReaderTampered;
        private Panel panelTopHeader;
        private Label labelHeader;

        public DeviceServiceSimulatorPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Changes are already pushed on each checkbox change, so saving has nothing left to do.
        /// </summary>
        public bool SaveValues(IPreferencePage preferencePage) => true;

        public void LoadValues(IPreferencePage preferencePage)
        {
            // Setting Checked fires CheckedChanged only when the value differs. That handler then
            // writes back the same value it just read.
            this.cbServiceConnected.Checked = DeviceServiceClientHelperSimulator.Instance.IsConnectedToDeviceService;
            this.cbCardReaderConnected.Checked = DeviceServiceClientHelperSimulator.Instance.IsCardReaderConnected;
            this.cbReaderTampered.Checked = DeviceServiceClientHelperSimulator.Instance.IsCardReaderTampered;
        }

        private void cbServiceConnected_CheckedChanged(object sender, EventArgs e) => DeviceServiceClientHelperSimulator.Instance.IsConnectedToDeviceService = this.cbServiceConnected.Checked;

        private void cbCardReaderConnected_CheckedChanged(object sender, EventArgs e) => DeviceServiceClientHelperSimulator.Instance.IsCardReaderConnected = this.cbCardReaderConnected.Checked;

        private void cbReaderTampered_CheckedChanged(object sender, EventArgs e) => DeviceServiceClientHelperSimulator.Instance.IsCardReaderTampered = this.cbReaderTampered.Checked;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The CheckedChanged handlers are attached here. At construction the boxes start unchecked
        /// and nothing fires until LoadValues or the user changes them.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbServiceConnected = new CheckBox();
            this.cbCardReaderConnected = new CheckBox();
            this.cbReaderTampered = new CheckBox();
            this.panelTopHeader = new Panel();
            this.labelHeader = new Label();
            this.panelTopHeader.SuspendLayout();
            this.SuspendLayout();
            this.cbServiceConnected.AutoSize = true;
            this.cbServiceConnected.Location = new System.Drawing.Point(29, 60);
            this.cbServiceConnected.Margin = new Padding(2);
            this.cbServiceConnected.Name = "cbServiceConnected";
            this.cbServiceConnected.Size = new System.Drawing.Size(154, 17);
            this.cbServiceConnected.TabIndex = 0;
            this.cbServiceConnected.Text = "Device Service Connected";
            this.cbServiceConnected.UseVisualStyleBackColor = true;
            this.cbServiceConnected.CheckedChanged += new EventHandler(this.cbServiceConnected_CheckedChanged);
            this.cbCardReaderConnected.AutoSize = true;
            this.cbCardReaderConnected.Location = new System.Drawing.Point(29, 81);
            this.cbCardReaderConnected.Margin = new Padding(2);
            this.cbCardReaderConnected.Name = "cbCardReaderConnected";
            this.cbCardReaderConnected.Size = new System.Drawing.Size(141, 17);
            this.cbCardReaderConnected.TabIndex = 1;
            this.cbCardReaderConnected.Text = "Card Reader Connected";
            this.cbCardReaderConnected.UseVisualStyleBackColor = true;
            this.cbCardReaderConnected.CheckedChanged += new EventHandler(this.cbCardReaderConnected_CheckedChanged);
            this.cbReaderTampered.AutoSize = true;
            this.cbReaderTampered.Location = new System.Drawing.Point(29, 102);
            this.cbReaderTampered.Margin = new Padding(2);
            this.cbReaderTampered.Name = "cbReaderTampered";
            this.cbReaderTampered.Size = new System.Drawing.Size(134, 17);
            this.cbReaderTampered.TabIndex = 2;
            this.cbReaderTampered.Text = "Card ReaderTampered";
            this.cbReaderTampered.UseVisualStyleBackColor = true;
            this.cbReaderTampered.CheckedChanged += new EventHandler(this.cbReaderTampered_CheckedChanged);
            this.panelTopHeader.BackColor = System.Drawing.Color.ForestGreen;
            this.panelTopHeader.Controls.Add((Control)this.labelHeader);
            this.panelTopHeader.Dock = DockStyle.Top;
            this.panelTopHeader.Location = new System.Drawing.Point(0, 0);
            this.panelTopHeader.Name = "panelTopHeader";
            this.panelTopHeader.Size = new System.Drawing.Size(412, 38);
            this.panelTopHeader.TabIndex = 3;
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.ForestGreen;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
            this.labelHeader.Location = new System.Drawing.Point(3, 6);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(276, 25);
            this.labelHeader.TabIndex = 0;
            this.labelHeader.Text = "Device Service Simulator";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add((Control)this.panelTopHeader);
            this.Controls.Add((Control)this.cbReaderTampered);
            this.Controls.Add((Control)this.cbCardReaderConnected);
            this.Controls.Add((Control)this.cbServiceConnected);
            this.Margin = new Padding(2);
            this.Name = "DeviceServiceSimulatorPage";
            this.Size = new System.Drawing.Size(412, 122);
            this.panelTopHeader.ResumeLayout(false);
            this.panelTopHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
