/*
 * Shows gift-card authorization simulation settings held on the MerchantServicesProxy singleton
 * and writes each edit straight back to it. LoadValues copies the proxy's values into the controls
 * while m_isLoaded is false, then sets the flag so the event handlers start forwarding changes.
 * Check boxes and combo boxes write back as their value changes. Text boxes write back when focus
 * leaves them, and the two integer fields are validated first. SaveValues writes nothing because
 * every accepted edit has already reached the proxy.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brarito.KioskServices.KernelExtension
{
    public class GiftCardAuthPreferencePage : UserControl, IPreferencePageHost
    {
        public GiftCardAuthPreferencePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true without reading any control; the handlers below have already pushed each
        /// change to the proxy.
        /// </summary>
        public bool SaveValues(IPreferencePage preferencePage)
        {
            return true;
        }

        public void LoadValues(IPreferencePage preferencePage)
        {
            // Setting Checked and SelectedIndex in code raises the change events, so the flag is
            // cleared first. Without that, the handlers would write the values being loaded back
            // into the proxy.
            m_isLoaded = false;

            // Setup live call setting.
            m_liveCallCheckBox.Checked = MerchantServicesProxy.Instance.GCLiveCall;
            
            // Setup simulate communications failure setting.
            m_simulateCommunicationsFailureCheckBox.Checked = MerchantServicesProxy.Instance.GCSimulateCommunicationsFailure;

            // Setup simulate server busy error setting.
            m_simulateServerBusyCheckBox.Checked = MerchantServicesProxy.Instance.GCSimulateServerBusyError;
            
            // Setup response type selection box.
            m_gcauthorizeResponseTypeComboBox.Items.Clear();
            // The combo entries are the enum member names as Enum.GetNames returns them, so the
            // selected text can later be parsed back into the enum.
            foreach (var responseType in Enum.GetNames(typeof(GCAuthorizeResponse)))
            {
                m_gcauthorizeResponseTypeComboBox.Items.Add(responseType);
            }
            // FindString returns the first item that begins with the proxy value's name, ignoring
            // case. If nothing matches it returns -1, which leaves the box with no selection.
            m_gcauthorizeResponseTypeComboBox.SelectedIndex = m_gcauthorizeResponseTypeComboBox.FindString(MerchantServicesProxy.Instance.GCAuthorizeResponse.ToString());
            
            // Setup exists flag.
            m_existsCheckBox.Checked = MerchantServicesProxy.Instance.Exists;

            // Setup status box.
            m_gcstatusTypeComboBox.Items.Clear();
            foreach (var statusType in Enum.GetNames(typeof(GiftCardStatus)))
            {
                m_gcstatusTypeComboBox.Items.Add(statusType);
            }
            m_gcstatusTypeComboBox.SelectedIndex = m_gcstatusTypeComboBox.FindString(MerchantServicesProxy.Instance.GCStatusType.ToString());
                        
            // Setup balance.
            m_balanceTextBox.Text = MerchantServicesProxy.Instance.Balance;

            // Setup max discs allowed.
            m_maxDiscsTextBox.Text = MerchantServicesProxy.Instance.MaxDiscs.ToString();
            
            // Setup max games allowed.
            m_maxGamesTextBox.Text = MerchantServicesProxy.Instance.MaxGames.ToString();

            // From here on, user edits reach the proxy; until this line runs, every handler
            // returns early.
            m_isLoaded = true;
        }      


        private void OnLiveCallCheckChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            MerchantServicesProxy.Instance.GCLiveCall = m_liveCallCheckBox.Checked;
        }

        private void OnSimulateCommunicationsFailureCheckChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            MerchantServicesProxy.Instance.GCSimulateCommunicationsFailure = m_simulateCommunicationsFailureCheckBox.Checked;
        }

        private void OnSimulateServerBusyCheckChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            MerchantServicesProxy.Instance.GCSimulateServerBusyError = m_simulateServerBusyCheckBox.Checked;
        }

        private void OnSelectedGCResponseTypeChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            // Both combo boxes use DropDownList style, so the selected text is always one of the
            // names loaded from Enum.GetNames.
            MerchantServicesProxy.Instance.GCAuthorizeResponse = Enum<GCAuthorizeResponse>.ParseIgnoringCase(m_gcauthorizeResponseTypeComboBox.SelectedItem.ToString(), default(GCAuthorizeResponse));
        }

        private void OnExistsCheckChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            MerchantServicesProxy.Instance.Exists = m_existsCheckBox.Checked;
        }

        private void OnSelectedGCStatusTypeChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            // Unlike the response combo, GiftCardStatus.Active is passed here as the second
            // argument instead of default.
            MerchantServicesProxy.Instance.GCStatusType = Enum<GiftCardStatus>.ParseIgnoringCase(m_gcstatusTypeComboBox.SelectedItem.ToString(), GiftCardStatus.Active);
        }
        
        /// <summary>
        /// Runs on Leave, not on each keystroke, and stores the text exactly as typed, with no
        /// numeric check.
        /// </summary>
        private void OnLeaveBalance(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            MerchantServicesProxy.Instance.Balance = m_balanceTextBox.Text;
        }

        private void OnLeaveMaxDiscs(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            // The old error is cleared first, so a value that now parses also removes the icon.
            m_errorProvider.SetError(m_maxDiscsTextBox, string.Empty);
            var max = 0;
            // For example, "12" stores 12. "-3", "abc", an empty box or a value beyond int range
            // shows the error and leaves the proxy's MaxDiscs unchanged.
            if (!int.TryParse(m_maxDiscsTextBox.Text, out max) || max < 0)
            {
                m_errorProvider.SetError(m_maxDiscsTextBox, "Max discs must be a valid integer value.");
                return;
            }
            MerchantServicesProxy.Instance.MaxDiscs = max;
        }

        private void OnLeaveMaxGames(object sender, EventArgs e)
        {
            if (!m_isLoaded) return;
            m_errorProvider.SetError(m_maxGamesTextBox, string.Empty);
            var max = 0;
            // Uses the same rule as max discs: only non-negative integers reach the proxy.
            if (!int.TryParse(m_maxGamesTextBox.Text, out max) || max < 0)
            {
                m_errorProvider.SetError(m_maxGamesTextBox, "Max games must be a valid integer value.");
                return;
            }
            MerchantServicesProxy.Instance.MaxGames = max;
        }

        /// <summary>
        /// The ErrorProvider was created with components as its container, so disposing components
        /// releases it. The child controls are released by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Event handlers are attached here, before LoadValues runs, which is why each handler
        /// checks m_isLoaded.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            m_errorProvider = new ErrorProvider(components);
            m_simulateServerBusyCheckBox = new CheckBox();
            m_simulateCommunicationsFailureCheckBox = new CheckBox();
            m_liveCallCheckBox = new CheckBox();
            m_headerLabel = new Label();
            label1 = new Label();
            m_gcauthorizeResponseTypeComboBox = new ComboBox();
            m_existsCheckBox = new CheckBox();
            m_gcstatusTypeComboBox = new ComboBox();
            label2 = new Label();
            m_balanceTextBox = new TextBox();
            label3 = new Label();
            label4 = new Label();
            m_maxDiscsTextBox = new TextBox();
            label5 = new Label();
            m_maxGamesTextBox = new TextBox();
            ((ISupportInitialize)m_errorProvider).BeginInit();
            SuspendLayout();
            //
            // m_errorProvider
            //
            m_errorProvider.ContainerControl = this;
            //
            // m_simulateServerBusyCheckBox
            //
            m_simulateServerBusyCheckBox.AutoSize = true;
            m_simulateServerBusyCheckBox.Location = new Point(30, 99);
            m_simulateServerBusyCheckBox.Name = "m_simulateServerBusyCheckBox";
            m_simulateServerBusyCheckBox.Size = new Size(126, 17);
            m_simulateServerBusyCheckBox.TabIndex = 19;
            m_simulateServerBusyCheckBox.Text = "Simulate Server Busy";
            m_simulateServerBusyCheckBox.UseVisualStyleBackColor = true;
            m_simulateServerBusyCheckBox.CheckedChanged += OnSimulateServerBusyCheckChanged;
            //
            // m_simulateCommunicationsFailureCheckBox
            //
            m_simulateCommunicationsFailureCheckBox.AutoSize = true;
            m_simulateCommunicationsFailureCheckBox.Location = new Point(30, 76);
            m_simulateCommunicationsFailureCheckBox.Name = "m_simulateCommunicationsFailureCheckBox";
            m_simulateCommunicationsFailureCheckBox.Size = new Size(180, 17);
            m_simulateCommunicationsFailureCheckBox.TabIndex = 18;
            m_simulateCommunicationsFailureCheckBox.Text = "Simulate Communications Failure";
            m_simulateCommunicationsFailureCheckBox.UseVisualStyleBackColor = true;
            m_simulateCommunicationsFailureCheckBox.CheckedChanged += OnSimulateCommunicationsFailureCheckChanged;
            //
            // m_liveCallCheckBox
            //
            m_liveCallCheckBox.AutoSize = true;
            m_liveCallCheckBox.Location = new Point(30, 53);
            m_liveCallCheckBox.Name = "m_liveCallCheckBox";
            m_liveCallCheckBox.Size = new Size(66, 17);
            m_liveCallCheckBox.TabIndex = 10;
            m_liveCallCheckBox.Text = "Live Call";
            m_liveCallCheckBox.UseVisualStyleBackColor = true;
            m_liveCallCheckBox.CheckedChanged += OnLiveCallCheckChanged;
            //
            // m_headerLabel
            //
            m_headerLabel.Anchor = AnchorStyles.Top;
            m_headerLabel.BackColor = Color.DarkCyan;
            m_headerLabel.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            m_headerLabel.ForeColor = Color.White;
            m_headerLabel.Location = new Point(0, 0);
            m_headerLabel.Name = "m_headerLabel";
            m_headerLabel.Size = new Size(542, 38);
            m_headerLabel.TabIndex = 41;
            m_headerLabel.Text = "  Kiosk Services: Gift Card Authorize";
            m_headerLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(31, 133);
            label1.Name = "label1";
            label1.Size = new Size(150, 13);
            label1.TabIndex = 56;
            label1.Text = "GC Authorize Response Type:";
            //
            // m_gcauthorizeResponseTypeComboBox
            //
            m_gcauthorizeResponseTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_gcauthorizeResponseTypeComboBox.FormattingEnabled = true;
            m_gcauthorizeResponseTypeComboBox.Location = new Point(186, 130);
            m_gcauthorizeResponseTypeComboBox.Name = "m_gcauthorizeResponseTypeComboBox";
            m_gcauthorizeResponseTypeComboBox.Size = new Size(300, 21);
            m_gcauthorizeResponseTypeComboBox.TabIndex = 57;
            m_gcauthorizeResponseTypeComboBox.SelectedIndexChanged += OnSelectedGCResponseTypeChanged;
            //
            // m_existsCheckBox
            //
            m_existsCheckBox.AutoSize = true;
            m_existsCheckBox.Location = new Point(30, 165);
            m_existsCheckBox.Name = "m_existsCheckBox";
            m_existsCheckBox.Size = new Size(53, 17);
            m_existsCheckBox.TabIndex = 58;
            m_existsCheckBox.Text = "Exists";
            m_existsCheckBox.UseVisualStyleBackColor = true;
            m_existsCheckBox.CheckedChanged += OnExistsCheckChanged;
            //
            // m_gcstatusTypeComboBox
            //
            m_gcstatusTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_gcstatusTypeComboBox.FormattingEnabled = true;
            m_gcstatusTypeComboBox.Location = new Point(186, 185);
            m_gcstatusTypeComboBox.Name = "m_gcstatusTypeComboBox";
            m_gcstatusTypeComboBox.Size = new Size(300, 21);
            m_gcstatusTypeComboBox.TabIndex = 60;
            m_gcstatusTypeComboBox.SelectedIndexChanged += OnSelectedGCStatusTypeChanged;
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(31, 188);
            label2.Name = "label2";
            label2.Size = new Size(37, 13);
            label2.TabIndex = 59;
            label2.Text = "Status";
            //
            // m_balanceTextBox
            //
            m_balanceTextBox.Location = new Point(186, 208);
            m_balanceTextBox.Name = "m_balanceTextBox";
            m_balanceTextBox.Size = new Size(80, 20);
            m_balanceTextBox.TabIndex = 62;
            m_balanceTextBox.Leave += OnLeaveBalance;
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Location = new Point(30, 211);
            label3.Name = "label3";
            label3.Size = new Size(49, 13);
            label3.TabIndex = 61;
            label3.Text = "Balance:";
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new Point(30, 237);
            label4.Name = "label4";
            label4.Size = new Size(59, 13);
            label4.TabIndex = 63;
            label4.Text = "Max Discs:";
            //
            // m_maxDiscsTextBox
            //
            m_maxDiscsTextBox.Location = new Point(186, 234);
            m_maxDiscsTextBox.Name = "m_maxDiscsTextBox";
            m_maxDiscsTextBox.Size = new Size(80, 20);
            m_maxDiscsTextBox.TabIndex = 64;
            m_maxDiscsTextBox.Leave += OnLeaveMaxDiscs;
            //
            // label5
            //
            label5.AutoSize = true;
            label5.Location = new Point(30, 263);
            label5.Name = "label5";
            label5.Size = new Size(66, 13);
            label5.TabIndex = 65;
            label5.Text = "Max Games:";
            //
            // m_maxGamesTextBox
            //
            m_maxGamesTextBox.Location = new Point(186, 260);
            m_maxGamesTextBox.Name = "m_maxGamesTextBox";
            m_maxGamesTextBox.Size = new Size(80, 20);
            m_maxGamesTextBox.TabIndex = 66;
            m_maxGamesTextBox.Leave += OnLeaveMaxGames;
            //
            // GiftCardAuthPreferencePage
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_maxGamesTextBox);
            Controls.Add(label5);
            Controls.Add(m_maxDiscsTextBox);
            Controls.Add(label4);
            Controls.Add(m_balanceTextBox);
            Controls.Add(label3);
            Controls.Add(m_gcstatusTypeComboBox);
            Controls.Add(label2);
            Controls.Add(m_existsCheckBox);
            Controls.Add(m_gcauthorizeResponseTypeComboBox);
            Controls.Add(label1);
            Controls.Add(m_headerLabel);
            Controls.Add(m_simulateServerBusyCheckBox);
            Controls.Add(m_simulateCommunicationsFailureCheckBox);
            Controls.Add(m_liveCallCheckBox);
            Name = "GiftCardAuthPreferencePage";
            Size = new Size(542, 506);
            ((ISupportInitialize)m_errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Stays false from construction until LoadValues finishes, so changes made before the
        /// first load are not written to the proxy.
        /// </summary>
        private bool m_isLoaded;
        private IContainer components;
        private ErrorProvider m_errorProvider;
        private CheckBox m_simulateServerBusyCheckBox;
        private CheckBox m_simulateCommunicationsFailureCheckBox;
        private CheckBox m_liveCallCheckBox;
        private Label m_headerLabel;
        private Label label1;
        private ComboBox m_gcauthorizeResponseTypeComboBox;
        private CheckBox m_existsCheckBox;
        private ComboBox m_gcstatusTypeComboBox;
        private Label label2;
        private TextBox m_balanceTextBox;
        private Label label3;
        private TextBox m_maxDiscsTextBox;
        private Label label4;
        private TextBox m_maxGamesTextBox;
        private Label label5;
    }
}
