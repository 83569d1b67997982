/*
 * Builds a preferences page that shows the state of the device service and lets an operator
 * refresh it, request a shutdown, or send a tampered-reader alert. Both the state and the actions
 * go through an IDeviceServiceClientHelper fetched from ServiceLocator on each use, and every
 * helper call tolerates a null helper. LoadValues fills the versions and the connection flag at
 * once, and fills the compatibility, card reader and EMV flags from a background task. The
 * shutdown button chains UI, background and UI work through the IViewService UI task scheduler.
 */
using DeviceService.ComponentModel;
using DeviceService.ComponentModel.Responses;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace Brarito.HardwareServices.KernelExtension
{
    public class DeviceServicePage : UserControl, IPreferencePageHost
    {
        private IContainer components = null;
        private Panel panelTopHeader;
        private Label labelHeader;
        private GroupBox groupBoxShutDown;
        private TextBox textBoxDeviceServiceClientVersion;
        private Label labelDeviceServiceClientVersion;
        private CheckBox checkBoxDeviceServiceClientCompatible;
        private TextBox textBoxDeviceServiceVersion;
        private Label labelDeviceServiceVersionLabel;
        private CheckBox checkBoxDeviceServiceCardReaderConnected;
        private CheckBox checkBoxDeviceServiceConnected;
        private Panel panelBottom;
        private Button buttonRefresh;
        private TextBox textBoxResult;
        private Label label2;
        private Button buttonDeviceServiceShutdown;
        private ComboBox comboBoxShutdownReason;
        private Label label1;
        private CheckBox checkBoxForceShutdown;
        private Panel panelLoading;
        private Label labelLoading;
        private CheckBox checkBoxSupportsEMV;
        private Button buttonDeviceServiceSendTamperedAlert;

        /// <summary>
        /// The combo items are the enum member names, which the shutdown handler parses back with
        /// Enum.TryParse, so item text must stay exactly the name.
        /// </summary>
        public DeviceServicePage()
        {
            this.InitializeComponent();
            foreach (object obj in Enum.GetValues(typeof(ShutDownReason)))
                this.comboBoxShutdownReason.Items.Add((object)obj.ToString());
            this.comboBoxShutdownReason.SelectedIndex = 0;
        }

        /// <summary>
        /// Nothing on this page is editable state, so saving always reports success.
        /// </summary>
        public bool SaveValues(IPreferencePage preferencePage) => true;

        /// <summary>
        /// The argument is never read, so the refresh button can pass null.
        /// </summary>
        public void LoadValues(IPreferencePage preferencePage)
        {
            IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
            panelLoading.Visible = true;
            ValidateVersionModel validateVersionModelResult = null;
            IViewService deviceServiceViewService = ServiceLocator.Instance.GetService<IViewService>();
            bool supportsEMV = false;
            // The version check and the EMV query run off the UI thread and write into captured
            // locals. The continuation reads those locals only after the first task has finished.
            System.Threading.Tasks.Task.Factory.StartNew((Action)(() =>
            {
                validateVersionModelResult = deviceServiceClientHelper?.ValidateVersion();
                supportsEMV = deviceServiceClientHelper?.SupportsEMV ?? false;
            })).ContinueWith((Action<System.Threading.Tasks.Task>)(task =>
            {
                // A null result, for example from a missing helper, shows as not compatible.
                checkBoxDeviceServiceClientCompatible.Checked = validateVersionModelResult != null && validateVersionModelResult.IsCompatible;
                checkBoxDeviceServiceCardReaderConnected.Checked = deviceServiceClientHelper?.IsCardReaderConnected ?? false;
                checkBoxSupportsEMV.Checked = supportsEMV;
                panelLoading.Visible = false;
            }), CancellationToken.None, System.Threading.Tasks.TaskContinuationOptions.None, deviceServiceViewService != null ? deviceServiceViewService.UITaskScheduler : null);
            // These run right after the task is started, without waiting for it, so they appear
            // while the loading panel still covers the async flags.
            textBoxDeviceServiceVersion.Text = deviceServiceClientHelper?.DeviceServiceVersion?.ToString();
            textBoxDeviceServiceClientVersion.Text = deviceServiceClientHelper?.DeviceServiceClientVersion?.ToString();
            checkBoxDeviceServiceConnected.Checked = deviceServiceClientHelper != null && deviceServiceClientHelper.IsConnectedToDeviceService;
        }

        private void buttonDeviceServiceShutdown_Click(object sender, EventArgs e)
        {
            bool result = false;
            IViewService deviceServiceViewService = ServiceLocator.Instance.GetService<IViewService>();
            ShutDownReason shutDownReason = ShutDownReason.Kiosk;
            Enum.TryParse<ShutDownReason>(this.comboBoxShutdownReason.SelectedItem.ToString(), out shutDownReason);
            IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
            // First step: show "processing..." on the UI scheduler. The second continuation names
            // no scheduler, so the shutdown call runs under the scheduler current in this handler.
            System.Threading.Tasks.Task.Factory.StartNew((Action)(() => this.textBoxResult.Text = "processing..."), new CancellationToken(), System.Threading.Tasks.TaskCreationOptions.None, deviceServiceViewService.UITaskScheduler).ContinueWith((Action<System.Threading.Tasks.Task>)(continueTask =>
            {
                // With no helper, the result is false.
                result = deviceServiceClientHelper?.ShutDownDeviceService(this.checkBoxForceShutdown.Checked, shutDownReason) ?? false;
            })).ContinueWith((Action<System.Threading.Tasks.Task>)(continueTask => this.textBoxResult.Text = result.ToString()), deviceServiceViewService.UITaskScheduler);
        }

        /// <summary>
        /// Runs on the UI thread, with no background task.
        /// </summary>
        private void buttonDeviceServiceSendTamperedAlert_Click(object sender, EventArgs e) => ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>().SendTamperedCardReaderKioskAlertMessage();

        private void buttonRefresh_Click(object sender, EventArgs e) => this.LoadValues((IPreferencePage)null);

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// panelLoading sits at (3,74) and measures 259x83. It is added before the checkboxes, so
        /// it draws over the card reader, compatible and EMV flags while they load. It leaves the
        /// connected flag at y=44 uncovered.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelTopHeader = new Panel();
            this.labelHeader = new Label();
            this.groupBoxShutDown = new GroupBox();
            this.textBoxResult = new TextBox();
            this.label2 = new Label();
            this.buttonDeviceServiceShutdown = new Button();
            this.comboBoxShutdownReason = new ComboBox();
            this.label1 = new Label();
            this.checkBoxForceShutdown = new CheckBox();
            this.textBoxDeviceServiceClientVersion = new TextBox();
            this.labelDeviceServiceClientVersion = new Label();
            this.checkBoxDeviceServiceClientCompatible = new CheckBox();
            this.textBoxDeviceServiceVersion = new TextBox();
            this.labelDeviceServiceVersionLabel = new Label();
            this.checkBoxDeviceServiceCardReaderConnected = new CheckBox();
            this.checkBoxDeviceServiceConnected = new CheckBox();
            this.panelBottom = new Panel();
            this.buttonRefresh = new Button();
            this.panelLoading = new Panel();
            this.labelLoading = new Label();
            this.checkBoxSupportsEMV = new CheckBox();
            this.buttonDeviceServiceSendTamperedAlert = new Button();
            this.panelTopHeader.SuspendLayout();
            this.groupBoxShutDown.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelLoading.SuspendLayout();
            this.SuspendLayout();
            this.panelTopHeader.BackColor = System.Drawing.Color.ForestGreen;
            this.panelTopHeader.Controls.Add((Control)this.labelHeader);
            this.panelTopHeader.Dock = DockStyle.Top;
            this.panelTopHeader.Location = new System.Drawing.Point(0, 0);
            this.panelTopHeader.Name = "panelTopHeader";
            this.panelTopHeader.Size = new System.Drawing.Size(558, 38);
            this.panelTopHeader.TabIndex = 1;
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.ForestGreen;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
            this.labelHeader.Location = new System.Drawing.Point(3, 6);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(170, 25);
            this.labelHeader.TabIndex = 0;
            this.labelHeader.Text = "Device Service";
            this.groupBoxShutDown.Controls.Add((Control)this.textBoxResult);
            this.groupBoxShutDown.Controls.Add((Control)this.label2);
            this.groupBoxShutDown.Controls.Add((Control)this.buttonDeviceServiceShutdown);
            this.groupBoxShutDown.Controls.Add((Control)this.comboBoxShutdownReason);
            this.groupBoxShutDown.Controls.Add((Control)this.label1);
            this.groupBoxShutDown.Controls.Add((Control)this.checkBoxForceShutdown);
            this.groupBoxShutDown.Location = new System.Drawing.Point(0, 216);
            this.groupBoxShutDown.Name = "groupBoxShutDown";
            this.groupBoxShutDown.Size = new System.Drawing.Size(550, 143);
            this.groupBoxShutDown.TabIndex = 2;
            this.groupBoxShutDown.TabStop = false;
            this.groupBoxShutDown.Text = "Shut Down";
            this.textBoxResult.Location = new System.Drawing.Point(298, 96);
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.Size = new System.Drawing.Size(145, 20);
            this.textBoxResult.TabIndex = 11;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(255, 99);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Result";
            this.buttonDeviceServiceShutdown.Location = new System.Drawing.Point(11, 96);
            this.buttonDeviceServiceShutdown.Name = "buttonDeviceServiceShutdown";
            this.buttonDeviceServiceShutdown.Size = new System.Drawing.Size(189, 23);
            this.buttonDeviceServiceShutdown.TabIndex = 9;
            this.buttonDeviceServiceShutdown.Text = "Shut Down Device Service";
            this.buttonDeviceServiceShutdown.UseVisualStyleBackColor = true;
            this.buttonDeviceServiceShutdown.Click += new EventHandler(this.buttonDeviceServiceShutdown_Click);
            this.comboBoxShutdownReason.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxShutdownReason.FormattingEnabled = true;
            this.comboBoxShutdownReason.Location = new System.Drawing.Point(130, 50);
            this.comboBoxShutdownReason.Name = "comboBoxShutdownReason";
            this.comboBoxShutdownReason.Size = new System.Drawing.Size(187, 21);
            this.comboBoxShutdownReason.TabIndex = 8;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Shutdown Reason";
            this.checkBoxForceShutdown.AutoSize = true;
            this.checkBoxForceShutdown.Location = new System.Drawing.Point(17, 29);
            this.checkBoxForceShutdown.Name = "checkBoxForceShutdown";
            this.checkBoxForceShutdown.Size = new System.Drawing.Size(104, 17);
            this.checkBoxForceShutdown.TabIndex = 6;
            this.checkBoxForceShutdown.Text = "Force Shutdown";
            this.checkBoxForceShutdown.UseVisualStyleBackColor = true;
            this.textBoxDeviceServiceClientVersion.Location = new System.Drawing.Point(427, 104);
            this.textBoxDeviceServiceClientVersion.Name = "textBoxDeviceServiceClientVersion";
            this.textBoxDeviceServiceClientVersion.Size = new System.Drawing.Size(75, 20);
            this.textBoxDeviceServiceClientVersion.TabIndex = 13;
            this.labelDeviceServiceClientVersion.AutoSize = true;
            this.labelDeviceServiceClientVersion.Location = new System.Drawing.Point(277, 107);
            this.labelDeviceServiceClientVersion.Name = "labelDeviceServiceClientVersion";
            this.labelDeviceServiceClientVersion.Size = new System.Drawing.Size(147, 13);
            this.labelDeviceServiceClientVersion.TabIndex = 12;
            this.labelDeviceServiceClientVersion.Text = "Device Service Client Version";
            this.checkBoxDeviceServiceClientCompatible.Location = new System.Drawing.Point(8, 104);
            this.checkBoxDeviceServiceClientCompatible.Name = "checkBoxDeviceServiceClientCompatible";
            this.checkBoxDeviceServiceClientCompatible.RightToLeft = RightToLeft.Yes;
            this.checkBoxDeviceServiceClientCompatible.Size = new System.Drawing.Size(245, 24);
            this.checkBoxDeviceServiceClientCompatible.TabIndex = 11;
            this.checkBoxDeviceServiceClientCompatible.Text = "Device Service Client Compatible";
            this.checkBoxDeviceServiceClientCompatible.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxDeviceServiceClientCompatible.UseVisualStyleBackColor = true;
            this.textBoxDeviceServiceVersion.Location = new System.Drawing.Point(427, 46);
            this.textBoxDeviceServiceVersion.Name = "textBoxDeviceServiceVersion";
            this.textBoxDeviceServiceVersion.Size = new System.Drawing.Size(75, 20);
            this.textBoxDeviceServiceVersion.TabIndex = 10;
            this.labelDeviceServiceVersionLabel.AutoSize = true;
            this.labelDeviceServiceVersionLabel.Location = new System.Drawing.Point(303, 49);
            this.labelDeviceServiceVersionLabel.Name = "labelDeviceServiceVersionLabel";
            this.labelDeviceServiceVersionLabel.Size = new System.Drawing.Size(118, 13);
            this.labelDeviceServiceVersionLabel.TabIndex = 9;
            this.labelDeviceServiceVersionLabel.Text = "Device Service Version";
            this.checkBoxDeviceServiceCardReaderConnected.Location = new System.Drawing.Point(8, 74);
            this.checkBoxDeviceServiceCardReaderConnected.Name = "checkBoxDeviceServiceCardReaderConnected";
            this.checkBoxDeviceServiceCardReaderConnected.RightToLeft = RightToLeft.Yes;
            this.checkBoxDeviceServiceCardReaderConnected.Size = new System.Drawing.Size(245, 24);
            this.checkBoxDeviceServiceCardReaderConnected.TabIndex = 8;
            this.checkBoxDeviceServiceCardReaderConnected.Text = "Device Service Card Reader Connected";
            this.checkBoxDeviceServiceCardReaderConnected.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxDeviceServiceCardReaderConnected.UseVisualStyleBackColor = true;
            this.checkBoxDeviceServiceConnected.Location = new System.Drawing.Point(8, 44);
            this.checkBoxDeviceServiceConnected.Name = "checkBoxDeviceServiceConnected";
            this.checkBoxDeviceServiceConnected.RightToLeft = RightToLeft.Yes;
            this.checkBoxDeviceServiceConnected.Size = new System.Drawing.Size(245, 24);
            this.checkBoxDeviceServiceConnected.TabIndex = 7;
            this.checkBoxDeviceServiceConnected.Text = "Device Service Connected";
            this.checkBoxDeviceServiceConnected.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxDeviceServiceConnected.UseVisualStyleBackColor = true;
            this.panelBottom.Controls.Add((Control)this.buttonRefresh);
            this.panelBottom.Location = new System.Drawing.Point(0, 161);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(558, 49);
            this.panelBottom.TabIndex = 14;
            this.buttonRefresh.Location = new System.Drawing.Point(216, 13);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(75, 23);
            this.buttonRefresh.TabIndex = 0;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new EventHandler(this.buttonRefresh_Click);
            this.panelLoading.Controls.Add((Control)this.labelLoading);
            this.panelLoading.Location = new System.Drawing.Point(3, 74);
            this.panelLoading.Name = "panelLoading";
            this.panelLoading.Size = new System.Drawing.Size(259, 83);
            this.panelLoading.TabIndex = 15;
            this.labelLoading.AutoSize = true;
            this.labelLoading.Location = new System.Drawing.Point(102, 21);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Size = new System.Drawing.Size(60, 13);
            this.labelLoading.TabIndex = 0;
            this.labelLoading.Text = "Loading ....";
            this.labelLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkBoxSupportsEMV.Location = new System.Drawing.Point(8, 133);
            this.checkBoxSupportsEMV.Name = "checkBoxSupportsEMV";
            this.checkBoxSupportsEMV.RightToLeft = RightToLeft.Yes;
            this.checkBoxSupportsEMV.Size = new System.Drawing.Size(245, 24);
            this.checkBoxSupportsEMV.TabIndex = 16;
            this.checkBoxSupportsEMV.Text = "Device Service Supports EMV";
            this.checkBoxSupportsEMV.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxSupportsEMV.UseVisualStyleBackColor = true;
            this.buttonDeviceServiceSendTamperedAlert.Location = new System.Drawing.Point(11, 365);
            this.buttonDeviceServiceSendTamperedAlert.Name = "buttonDeviceServiceSendTamperedAlert";
            this.buttonDeviceServiceSendTamperedAlert.Size = new System.Drawing.Size(189, 23);
            this.buttonDeviceServiceSendTamperedAlert.TabIndex = 17;
            this.buttonDeviceServiceSendTamperedAlert.TabStop = false;
            this.buttonDeviceServiceSendTamperedAlert.Text = "Send Device Tampered Alert";
            this.buttonDeviceServiceSendTamperedAlert.UseVisualStyleBackColor = true;
            this.buttonDeviceServiceSendTamperedAlert.Click += new EventHandler(this.buttonDeviceServiceSendTamperedAlert_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add((Control)this.buttonDeviceServiceSendTamperedAlert);
            this.Controls.Add((Control)this.panelLoading);
            this.Controls.Add((Control)this.checkBoxSupportsEMV);
            this.Controls.Add((Control)this.panelBottom);
            this.Controls.Add((Control)this.textBoxDeviceServiceClientVersion);
            this.Controls.Add((Control)this.labelDeviceServiceClientVersion);
            this.Controls.Add((Control)this.checkBoxDeviceServiceClientCompatible);
            this.Controls.Add((Control)this.textBoxDeviceServiceVersion);
            this.Controls.Add((Control)this.labelDeviceServiceVersionLabel);
            this.Controls.Add((Control)this.checkBoxDeviceServiceCardReaderConnected);
            this.Controls.Add((Control)this.checkBoxDeviceServiceConnected);
            this.Controls.Add((Control)this.groupBoxShutDown);
            this.Controls.Add((Control)this.panelTopHeader);
            this.Name = "DeviceServicePage";
            this.Size = new System.Drawing.Size(558, 410);
            this.panelTopHeader.ResumeLayout(false);
            this.panelTopHeader.PerformLayout();
            this.groupBoxShutDown.ResumeLayout(false);
            this.groupBoxShutDown.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.panelLoading.ResumeLayout(false);
            this.panelLoading.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
