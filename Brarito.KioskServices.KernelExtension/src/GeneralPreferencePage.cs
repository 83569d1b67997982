/*
 * A Windows Forms page for editing kiosk service settings: the service URL, timeout, protocol,
 * store number, initial sync options, stand-alone mode and time sync, plus a read-only list of
 * current application versions. LoadValues fills every control from the KioskServicesProxy
 * singleton and from the store services resolved in the constructor. Each control's handler then
 * writes its own value straight back, text boxes on Leave and the rest on change or click. All
 * handlers share the m_isLoaded flag, so nothing is written until LoadValues has finished once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;

namespace Brarito.KioskServices.KernelExtension
{
	// ReSharper disable once InconsistentNaming
	public class GeneralPreferencePage : UserControl, IPreferencePageHost
	{
		#region Fields
		/// <summary>
		/// Resolved once in the constructor. LoadValues and every handler except the URL, timeout
		/// and protocol ones read or write store settings through it.
		/// </summary>
		private readonly IStoreServices m_storeServices;
		/// <summary>
		/// Guards every change handler so that filling the controls in LoadValues does not write
		/// back to the services.
		/// </summary>
		private bool m_isLoaded;
		/// <summary>
		/// Owns designer components such as the error provider, which are disposed with this
		/// container in Dispose.
		/// </summary>
		private IContainer components;
		private TextBox m_kioskServicesTimeoutTextBox;
		private Label label4;
		private TextBox m_kioskServicesUrlTextBox;
		private Label label5;
		private ComboBox m_syncTypeComboBox;
		private CheckBox m_runInitialSyncCheckBox;
		private CheckBox m_standAloneModeCheckBox;
		private ErrorProvider m_errorProvider;
		private TextBox m_storeNumberTextBox;
		private Label label2;
		private CheckBox m_restfulCallCheckBox;
		private CheckBox m_synchronizeTimeToServerCheckBox;
		private Label lblCurrentVersions;
		private ListView m_currentVersionsListView;
		private ColumnHeader applicationName;
		private ColumnHeader versionNumber;
		private Label m_headerLabel;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="GeneralPreferencePage"/> class.
		/// </summary>
		public GeneralPreferencePage()
		{
            InitializeComponent();
			// Runs after InitializeComponent has wired the handlers. Any events raised before
			// LoadValues still find m_isLoaded false, so they store nothing.
			m_storeServices = ServiceLocator.Instance.GetService<IStoreServices>();
        }

		protected override void Dispose(bool disposing)
		{
			// The components are released only on an explicit Dispose, not during finalization.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Always true. Each setting is written when its control changes or loses focus, so nothing
		/// is left to save here.
		/// </summary>
		public bool SaveValues(IPreferencePage preferencePage)
		{
			return true;
		}

		/// <summary>
		/// This can be called again to refresh the page, because every control is reassigned and
		/// the version list is cleared before it is rebuilt.
		/// </summary>
		public void LoadValues(IPreferencePage preferencePage)
		{
			// Cleared first so that handlers fired by setting Checked, Text and SelectedIndex
			// below ignore these changes.
			m_isLoaded = false;

			m_kioskServicesUrlTextBox.Text = KioskServicesProxy.Instance.Url;
			m_storeNumberTextBox.Text = m_storeServices.StoreNumberString;
			m_standAloneModeCheckBox.Checked = m_storeServices.IsStandAlone;
			m_kioskServicesTimeoutTextBox.Text = KioskServicesProxy.Instance.Timeout.ToString();
			m_runInitialSyncCheckBox.Checked = m_storeServices.RunInitialSync;
			// Set here by hand because the run-initial-sync handler listens to Click, which
			// setting Checked does not raise.
			m_syncTypeComboBox.Enabled = m_runInitialSyncCheckBox.Checked;
			m_restfulCallCheckBox.Checked = (KioskServicesProxy.Instance.Protocol == KioskServicesProtocol.RESTful);
			// FindStringExact gives -1 when the stored type is not in the list. The page then
			// shows the first item, but that fallback is not stored, since the handlers are still
			// muted.
			m_syncTypeComboBox.SelectedIndex = m_syncTypeComboBox.FindStringExact(m_storeServices.InitialSyncType);
			if (m_syncTypeComboBox.SelectedIndex == -1)
			{
				// For example, a stored "Background" gives index 1, while an empty or unknown
				// value gives -1 and the page falls back to "Foreground".
				m_syncTypeComboBox.SelectedIndex = 0;
			}

			m_synchronizeTimeToServerCheckBox.Checked = m_storeServices.SynchronizeTimeToServer;

			// The list redraws once, after all version rows are added.
			m_currentVersionsListView.BeginUpdate();
			// Without this, each reload would append duplicate version rows.
			m_currentVersionsListView.Items.Clear();
			foreach (var currentVersion in KioskServicesProxy.Instance.GetCurrentVersions())
			{
				// The entry's Key fills the Name column, and its Value becomes the Version
				// sub-item.
				var item = new ListViewItem(currentVersion.Key);

				item.SubItems.Add(currentVersion.Value);
				m_currentVersionsListView.Items.Add(item);
			}
			m_currentVersionsListView.EndUpdate();

			// Set last, so handlers write changes only from here on.
			m_isLoaded = true;
		}

		private void OnStandAloneModeCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}
			// Written on every toggle, with no further confirmation.
			m_storeServices.IsStandAlone = m_standAloneModeCheckBox.Checked;
		}

		private void OnLeaveStoreNumberTextBox(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}
			// The raw text is handed on unchecked. Any validation is left to StoreNumberString.
			m_storeServices.StoreNumberString = m_storeNumberTextBox.Text;
		}

		private void OnLeaveKioskServicesUrlTextBox(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			// An empty box keeps the current URL instead of clearing it.
			var url = KioskServicesProxy.Instance.Url;
			if (!string.IsNullOrEmpty(m_kioskServicesUrlTextBox.Text))
			{
				url = m_kioskServicesUrlTextBox.Text;
			}
			KioskServicesProxy.Instance.Url = url;
		}

		private void OnLeaveKioskServicesTimeoutTextBox(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			int timeout;
			// Text that does not parse is ignored and the previous timeout stays. MaxLength 6 caps
			// input at 999999.
			if (!Int32.TryParse(m_kioskServicesTimeoutTextBox.Text, out timeout))
			{
				return;
			}

			// For example, "30" sets a timeout of 30, while "" or "abc" keeps the old value.
			KioskServicesProxy.Instance.Timeout = timeout;
		}

		/// <summary>
		/// Wired to Click rather than CheckedChanged, so only user clicks reach it.
		/// </summary>
		private void OnRunInitialSyncCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			// The checkbox has already toggled when Click fires, so Checked holds the new state.
			m_storeServices.RunInitialSync = m_runInitialSyncCheckBox.Checked;
			// The sync type can be chosen only while an initial sync is requested.
			m_syncTypeComboBox.Enabled = m_runInitialSyncCheckBox.Checked;
		}

		private void OnSelectedSyncTypeChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			// The item's text is stored so that FindStringExact in LoadValues can match it on the
			// next load. The DropDownList style limits the choice to the two listed strings.
			m_storeServices.InitialSyncType = m_syncTypeComboBox.SelectedItem.ToString();
		}

		private void OnRestfulCallCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

            // Unchecked means SOAP. This page offers no other protocol.
            KioskServicesProxy.Instance.Protocol = m_restfulCallCheckBox.Checked ? KioskServicesProtocol.RESTful : KioskServicesProtocol.SOAP;
		}

		private void OnSynchronizeTimeToServerCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			// Like the other check boxes, this takes effect as soon as the user changes it.
			m_storeServices.SynchronizeTimeToServer = m_synchronizeTimeToServerCheckBox.Checked;
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_kioskServicesTimeoutTextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.m_kioskServicesUrlTextBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.m_syncTypeComboBox = new System.Windows.Forms.ComboBox();
			this.m_runInitialSyncCheckBox = new System.Windows.Forms.CheckBox();
			this.m_standAloneModeCheckBox = new System.Windows.Forms.CheckBox();
			this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.m_storeNumberTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.m_restfulCallCheckBox = new System.Windows.Forms.CheckBox();
			this.m_synchronizeTimeToServerCheckBox = new System.Windows.Forms.CheckBox();
			this.m_currentVersionsListView = new System.Windows.Forms.ListView();
			this.applicationName = new System.Windows.Forms.ColumnHeader();
			this.versionNumber = new System.Windows.Forms.ColumnHeader();
			this.lblCurrentVersions = new System.Windows.Forms.Label();
			this.m_headerLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// m_kioskServicesTimeoutTextBox
			// 
			this.m_kioskServicesTimeoutTextBox.Location = new System.Drawing.Point(106, 86);
			this.m_kioskServicesTimeoutTextBox.MaxLength = 6;
			this.m_kioskServicesTimeoutTextBox.Name = "m_kioskServicesTimeoutTextBox";
			this.m_kioskServicesTimeoutTextBox.Size = new System.Drawing.Size(100, 20);
			this.m_kioskServicesTimeoutTextBox.TabIndex = 3;
			this.m_kioskServicesTimeoutTextBox.Leave += new System.EventHandler(this.OnLeaveKioskServicesTimeoutTextBox);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(13, 89);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(87, 13);
			this.label4.TabIndex = 2;
			this.label4.Text = "Service Timeout:";
			// 
			// m_kioskServicesUrlTextBox
			// 
			this.m_kioskServicesUrlTextBox.Location = new System.Drawing.Point(106, 60);
			this.m_kioskServicesUrlTextBox.Name = "m_kioskServicesUrlTextBox";
			this.m_kioskServicesUrlTextBox.Size = new System.Drawing.Size(399, 20);
			this.m_kioskServicesUrlTextBox.TabIndex = 1;
			this.m_kioskServicesUrlTextBox.Leave += new System.EventHandler(this.OnLeaveKioskServicesUrlTextBox);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(29, 63);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(71, 13);
			this.label5.TabIndex = 0;
			this.label5.Text = "Service URL:";
			// 
			// m_syncTypeComboBox
			// 
			this.m_syncTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_syncTypeComboBox.Enabled = false;
			this.m_syncTypeComboBox.FormattingEnabled = true;
			this.m_syncTypeComboBox.Items.AddRange(new object[] {
            "Foreground",
            "Background"});
			this.m_syncTypeComboBox.Location = new System.Drawing.Point(212, 178);
			this.m_syncTypeComboBox.Name = "m_syncTypeComboBox";
			this.m_syncTypeComboBox.Size = new System.Drawing.Size(169, 21);
			this.m_syncTypeComboBox.TabIndex = 8;
			this.m_syncTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSelectedSyncTypeChanged);
			// 
			// m_runInitialSyncCheckBox
			// 
			this.m_runInitialSyncCheckBox.AutoSize = true;
			this.m_runInitialSyncCheckBox.Location = new System.Drawing.Point(106, 178);
			this.m_runInitialSyncCheckBox.Name = "m_runInitialSyncCheckBox";
			this.m_runInitialSyncCheckBox.Size = new System.Drawing.Size(100, 17);
			this.m_runInitialSyncCheckBox.TabIndex = 7;
			this.m_runInitialSyncCheckBox.Text = "Run Initial Sync";
			this.m_runInitialSyncCheckBox.UseVisualStyleBackColor = true;
			this.m_runInitialSyncCheckBox.Click += new System.EventHandler(this.OnRunInitialSyncCheckChanged);
			// 
			// m_standAloneModeCheckBox
			// 
			this.m_standAloneModeCheckBox.AutoSize = true;
			this.m_standAloneModeCheckBox.Location = new System.Drawing.Point(106, 205);
			this.m_standAloneModeCheckBox.Name = "m_standAloneModeCheckBox";
			this.m_standAloneModeCheckBox.Size = new System.Drawing.Size(114, 17);
			this.m_standAloneModeCheckBox.TabIndex = 9;
			this.m_standAloneModeCheckBox.Text = "Stand Alone Mode";
			this.m_standAloneModeCheckBox.UseVisualStyleBackColor = true;
			this.m_standAloneModeCheckBox.CheckedChanged += new System.EventHandler(this.OnStandAloneModeCheckChanged);
			// 
			// m_errorProvider
			// 
			this.m_errorProvider.ContainerControl = this;
			// 
			// m_storeNumberTextBox
			// 
			this.m_storeNumberTextBox.Location = new System.Drawing.Point(106, 152);
			this.m_storeNumberTextBox.Name = "m_storeNumberTextBox";
			this.m_storeNumberTextBox.Size = new System.Drawing.Size(277, 20);
			this.m_storeNumberTextBox.TabIndex = 6;
			this.m_storeNumberTextBox.Leave += new System.EventHandler(this.OnLeaveStoreNumberTextBox);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(25, 155);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(75, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Store Number:";
			// 
			// m_restfulCallCheckBox
			// 
			this.m_restfulCallCheckBox.AutoSize = true;
			this.m_restfulCallCheckBox.Location = new System.Drawing.Point(106, 112);
			this.m_restfulCallCheckBox.Name = "m_restfulCallCheckBox";
			this.m_restfulCallCheckBox.Size = new System.Drawing.Size(86, 17);
			this.m_restfulCallCheckBox.TabIndex = 4;
			this.m_restfulCallCheckBox.Text = "RESTful Call";
			this.m_restfulCallCheckBox.UseVisualStyleBackColor = true;
			this.m_restfulCallCheckBox.CheckedChanged += new System.EventHandler(this.OnRestfulCallCheckChanged);
			// 
			// m_synchronizeTimeToServerCheckBox
			// 
			this.m_synchronizeTimeToServerCheckBox.AutoSize = true;
			this.m_synchronizeTimeToServerCheckBox.Location = new System.Drawing.Point(106, 229);
			this.m_synchronizeTimeToServerCheckBox.Name = "m_synchronizeTimeToServerCheckBox";
			this.m_synchronizeTimeToServerCheckBox.Size = new System.Drawing.Size(160, 17);
			this.m_synchronizeTimeToServerCheckBox.TabIndex = 10;
			this.m_synchronizeTimeToServerCheckBox.Text = "Synchronize Time To Server";
			this.m_synchronizeTimeToServerCheckBox.UseVisualStyleBackColor = true;
			this.m_synchronizeTimeToServerCheckBox.CheckedChanged += new System.EventHandler(this.OnSynchronizeTimeToServerCheckChanged);
			// 
			// m_currentVersionsListView
			// 
			this.m_currentVersionsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.applicationName,
            this.versionNumber});
			this.m_currentVersionsListView.FullRowSelect = true;
			this.m_currentVersionsListView.Location = new System.Drawing.Point(106, 274);
			this.m_currentVersionsListView.Name = "m_currentVersionsListView";
			this.m_currentVersionsListView.Size = new System.Drawing.Size(399, 216);
			this.m_currentVersionsListView.TabIndex = 11;
			this.m_currentVersionsListView.UseCompatibleStateImageBehavior = false;
			this.m_currentVersionsListView.View = System.Windows.Forms.View.Details;
			// 
			// applicationName
			// 
			this.applicationName.Text = "Name";
			this.applicationName.Width = 189;
			// 
			// versionNumber
			// 
			this.versionNumber.Text = "Version";
			this.versionNumber.Width = 189;
			// 
			// lblCurrentVersions
			// 
			this.lblCurrentVersions.AutoSize = true;
			this.lblCurrentVersions.Location = new System.Drawing.Point(13, 274);
			this.lblCurrentVersions.Name = "lblCurrentVersions";
			this.lblCurrentVersions.Size = new System.Drawing.Size(87, 13);
			this.lblCurrentVersions.TabIndex = 12;
			this.lblCurrentVersions.Text = "Current Versions:";
			// 
			// m_headerLabel
			// 
			this.m_headerLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.m_headerLabel.BackColor = System.Drawing.Color.DarkCyan;
			this.m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_headerLabel.ForeColor = System.Drawing.Color.White;
			this.m_headerLabel.Location = new System.Drawing.Point(0, 0);
			this.m_headerLabel.Name = "m_headerLabel";
			this.m_headerLabel.Size = new System.Drawing.Size(542, 38);
			this.m_headerLabel.TabIndex = 38;
			this.m_headerLabel.Text = "  Kiosk Services: General";
			this.m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// GeneralPreferencePage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_headerLabel);
			this.Controls.Add(this.lblCurrentVersions);
			this.Controls.Add(this.m_currentVersionsListView);
			this.Controls.Add(this.m_synchronizeTimeToServerCheckBox);
			this.Controls.Add(this.m_restfulCallCheckBox);
			this.Controls.Add(this.m_storeNumberTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_syncTypeComboBox);
			this.Controls.Add(this.m_runInitialSyncCheckBox);
			this.Controls.Add(this.m_standAloneModeCheckBox);
			this.Controls.Add(this.m_kioskServicesTimeoutTextBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.m_kioskServicesUrlTextBox);
			this.Controls.Add(this.label5);
			this.Name = "GeneralPreferencePage";
			this.Size = new System.Drawing.Size(542, 506);
			((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
