/*
 * Edits the marketing service's settings, fetched from ServiceLocator on each use, and tests its
 * email confirmation call. LoadValues fills the controls with the change handlers muted, then sets
 * m_isLoaded so that later edits to live call, communication failure and confirmation status go
 * straight to the service. The other fields reach the service only when SaveValues runs. Turning
 * live call on or off runs UpdateSimulatedOptions, which locks or unlocks the simulated fields.
 * The Send button runs the confirmation request on a worker task, and its callback shows the
 * result and re-enables the button.
 */
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model.Personalization;
using ConfirmationStatus = Brarito.Rental.Model.Personalization.ConfirmationStatus;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Brarito.KioskServices.KernelExtension
{
    public class MarketingOptinPreferencesPage : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Starts false, so the three change handlers write nothing until the first LoadValues
        /// finishes.
        /// </summary>
        private bool m_isLoaded;
        private IContainer components;
        private ComboBox m_confirmationStatusComboBox;
        private Label m_confirmationStatusLabel;
        private CheckBox m_commFailureCheckBox;
        private CheckBox m_liveCallCheckBox;
        private Label m_headerLabel;
        private TextBox txtCustProfileNum;
        private Label label1;
        private TextBox txtMobilePhoneNumber;
        private Label label2;
        private CheckBox cbPromptForPerks;
        private CheckBox cbPromptForEarlyId;
        private CheckBox cbTextClubEnabled;
        private ComboBox cbEmailVerified;
        private Label labelEmailVerified;
        private Panel emailConfirmationApiPanel;
        private Button emailConfSend;
        private Label emailConfirmationAccountLabel;
        private TextBox emailConfAccountNumberTextbox;
        private Label emailConfirmationEmailLabel;
        private TextBox emailConfAddressTextbox;
        private Label emailConfirmationPanelLabel;

        public MarketingOptinPreferencesPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only the text fields, prompt flags and email-verified state are written here. Live call,
        /// communication failure and confirmation status are written as soon as they change. This
        /// always returns true.
        /// </summary>
        public bool SaveValues(IPreferencePage preferencePage)
        {
            IMarketingServices service1 = ServiceLocator.Instance.GetService<IMarketingServices>();
            // Text is copied exactly as typed, with no trimming or checks.
            service1.CustomerProfileNumber = this.txtCustProfileNum.Text;
            service1.MobilePhoneNumber = this.txtMobilePhoneNumber.Text;
            service1.PromptForEarlyId = this.cbPromptForEarlyId.Checked;
            service1.PromptForPerks = this.cbPromptForPerks.Checked;
            service1.TextClubEnabled = this.cbTextClubEnabled.Checked;
            bool? nullable1;
            bool result1;
            nullable1 = new bool?();
            // bool.TryParse ignores case, and "null" or any other text fails, which saves
            // EmailVerified as null.
            if (bool.TryParse(this.cbEmailVerified?.Text, out result1))
                nullable1 = new bool?(result1);
            service1.EmailVerified = nullable1;
            return true;
        }

        /// <summary>
        /// Clearing m_isLoaded first keeps the change handlers from writing back to the service
        /// while the controls are being filled, since setting SelectedIndex and Checked raises
        /// their events.
        /// </summary>
        public void LoadValues(IPreferencePage preferencePage)
        {
            this.m_isLoaded = false;
            // Clearing first keeps repeated LoadValues calls from listing each name twice.
            this.m_confirmationStatusComboBox.Items.Clear();
            foreach (string name in Enum.GetNames(typeof(ConfirmationStatus)))
                this.m_confirmationStatusComboBox.Items.Add((object)name);
            IMarketingServices service = ServiceLocator.Instance.GetService<IMarketingServices>();
            // Enum.GetNames lists names in order of underlying value, so the value works as an
            // index only while ConfirmationStatus values run 0, 1, 2 and so on.
            this.m_confirmationStatusComboBox.SelectedIndex = (int)service.ConfirmationStatusCode;
            this.m_liveCallCheckBox.Checked = service.LiveCall;
            this.m_commFailureCheckBox.Checked = service.SimulateCommunicationsFailure;
            this.txtCustProfileNum.Text = service.CustomerProfileNumber;
            this.txtMobilePhoneNumber.Text = service.MobilePhoneNumber;
            this.cbPromptForEarlyId.Checked = service.PromptForEarlyId;
            this.cbPromptForPerks.Checked = service.PromptForPerks;
            this.cbTextClubEnabled.Checked = service.TextClubEnabled;
            // "True", "False" and "null" match the three items in cbEmailVerified, so every
            // possible value shows as one of them.
            this.cbEmailVerified.Text = service.EmailVerified.HasValue ? service.EmailVerified.ToString() : "null";
            // The live call handler is muted at this point, so the fields must be locked or
            // unlocked here to match the LiveCall value just shown.
            this.UpdateSimulatedOptions();
            // Set last so that only later user edits reach the handlers.
            this.m_isLoaded = true;
        }

        private void OnLiveCallCheckChanged(object sender, EventArgs e)
        {
            if (!this.m_isLoaded)
                return;
            // LiveCall is written before UpdateSimulatedOptions runs, because that method reads
            // the value back from the service, not from the check box.
            ServiceLocator.Instance.GetService<IMarketingServices>().LiveCall = this.m_liveCallCheckBox.Checked;
            this.UpdateSimulatedOptions();
        }

        /// <summary>
        /// When live calls are on, every simulated field is locked, but the live call box stays
        /// enabled so it can be turned off again.
        /// </summary>
        private void UpdateSimulatedOptions()
        {
            // visible holds the service's LiveCall value, and each simulated control gets the
            // opposite. For example, LiveCall true disables all eight.
            bool visible = ServiceLocator.Instance.GetService<IMarketingServices>().LiveCall;
            this.m_confirmationStatusComboBox.Enabled = !visible;
            this.m_commFailureCheckBox.Enabled = !visible;
            this.txtCustProfileNum.Enabled = !visible;
            this.txtMobilePhoneNumber.Enabled = !visible;
            this.cbPromptForEarlyId.Enabled = !visible;
            this.cbPromptForPerks.Enabled = !visible;
            this.cbTextClubEnabled.Enabled = !visible;
            this.cbEmailVerified.Enabled = !visible;
        }

        private void OnCommFailureCheckChanged(object sender, EventArgs e)
        {
            if (!this.m_isLoaded)
                return;
            ServiceLocator.Instance.GetService<IMarketingServices>().SimulateCommunicationsFailure = this.m_commFailureCheckBox.Checked;
        }

        private void OnConfirmationStatusSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.m_isLoaded)
                return;
            // The selected item is parsed back by name, ignoring case. This write does not depend
            // on enum values matching item positions, unlike the index used in LoadValues.
            ServiceLocator.Instance.GetService<IMarketingServices>().ConfirmationStatusCode = (ConfirmationStatus)Enum.Parse(typeof(ConfirmationStatus), (string)this.m_confirmationStatusComboBox.SelectedItem, true);
        }

        /// <summary>
        /// Does nothing; the controls are filled only by LoadValues.
        /// </summary>
        private void MarketingOptinPreferencesPage_Load(object sender, EventArgs e)
        {
        }

        private void OnEmailConfirmationSend(object sender, EventArgs e)
        {
            // The button stays disabled until the result callback runs, so only one request is in
            // flight from this page.
            emailConfSend.Enabled = false;
            Task.Run((Action)(() =>
            {
                // Runs on a pool thread, so the Click handler returns at once.
                long storeNum = (long)ServiceLocator.Instance.GetService<IStoreServices>().StoreNumberInteger;
                ServiceLocator.Instance.GetService<IMarketingServices>().SendEmailConfirm(storeNum, emailConfAddressTextbox.Text, emailConfAccountNumberTextbox.Text, (SendEmailConfirmCallback)(emailConfirmResult =>
                {
                    // The whole result is shown as JSON so every field can be checked.
                    int num = (int)MessageBox.Show(emailConfirmResult.ToJson(), "Result", MessageBoxButtons.OK);
                    // MessageBox.Show blocks this callback until OK is pressed, so the button
                    // comes back only after the result is dismissed. BeginInvoke moves the Enabled
                    // change onto the control's own thread.
                    this.BeginInvoke((Action)(() => this.emailConfSend.Enabled = true));
                }));
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            // base.Dispose also disposes the child controls added to Controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places every control and wires four handlers: confirmation status,
        /// communication failure, live call and Send. The text boxes, prompt boxes and
        /// email-verified box get no handlers, so their edits reach the service only through
        /// SaveValues. Layout is suspended while the controls are added and resumed once at the
        /// end.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_confirmationStatusComboBox = new ComboBox();
            this.m_confirmationStatusLabel = new Label();
            this.m_commFailureCheckBox = new CheckBox();
            this.m_liveCallCheckBox = new CheckBox();
            this.m_headerLabel = new Label();
            this.txtCustProfileNum = new TextBox();
            this.label1 = new Label();
            this.txtMobilePhoneNumber = new TextBox();
            this.label2 = new Label();
            this.cbPromptForPerks = new CheckBox();
            this.cbPromptForEarlyId = new CheckBox();
            this.cbTextClubEnabled = new CheckBox();
            this.cbEmailVerified = new ComboBox();
            this.labelEmailVerified = new Label();
            this.emailConfirmationApiPanel = new Panel();
            this.emailConfirmationPanelLabel = new Label();
            this.emailConfAddressTextbox = new TextBox();
            this.emailConfirmationEmailLabel = new Label();
            this.emailConfirmationAccountLabel = new Label();
            this.emailConfAccountNumberTextbox = new TextBox();
            this.emailConfSend = new Button();
            this.emailConfirmationApiPanel.SuspendLayout();
            this.SuspendLayout();
            this.m_confirmationStatusComboBox.FormattingEnabled = true;
            this.m_confirmationStatusComboBox.Location = new Point(144, 75);
            this.m_confirmationStatusComboBox.Name = "m_confirmationStatusComboBox";
            this.m_confirmationStatusComboBox.Size = new Size(262, 21);
            this.m_confirmationStatusComboBox.TabIndex = 0;
            this.m_confirmationStatusComboBox.SelectedIndexChanged += new EventHandler(this.OnConfirmationStatusSelectedIndexChanged);
            this.m_confirmationStatusLabel.AutoSize = true;
            this.m_confirmationStatusLabel.Location = new Point(12, 78);
            this.m_confirmationStatusLabel.Name = "m_confirmationStatusLabel";
            this.m_confirmationStatusLabel.Size = new Size(101, 13);
            this.m_confirmationStatusLabel.TabIndex = 1;
            this.m_confirmationStatusLabel.Text = "Confirmation Status:";
            this.m_commFailureCheckBox.AutoSize = true;
            this.m_commFailureCheckBox.Location = new Point(144, 53);
            this.m_commFailureCheckBox.Name = "m_commFailureCheckBox";
            this.m_commFailureCheckBox.Size = new Size(132, 17);
            this.m_commFailureCheckBox.TabIndex = 2;
            this.m_commFailureCheckBox.Text = "Communication Failure";
            this.m_commFailureCheckBox.UseVisualStyleBackColor = true;
            this.m_commFailureCheckBox.CheckedChanged += new EventHandler(this.OnCommFailureCheckChanged);
            this.m_liveCallCheckBox.AutoSize = true;
            this.m_liveCallCheckBox.Location = new Point(15, 53);
            this.m_liveCallCheckBox.Name = "m_liveCallCheckBox";
            this.m_liveCallCheckBox.Size = new Size(66, 17);
            this.m_liveCallCheckBox.TabIndex = 3;
            this.m_liveCallCheckBox.Text = "Live Call";
            this.m_liveCallCheckBox.UseVisualStyleBackColor = true;
            this.m_liveCallCheckBox.CheckedChanged += new EventHandler(this.OnLiveCallCheckChanged);
            this.m_headerLabel.Anchor = AnchorStyles.Top;
            this.m_headerLabel.BackColor = Color.DarkCyan;
            this.m_headerLabel.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.m_headerLabel.ForeColor = Color.White;
            this.m_headerLabel.Location = new Point(0, 0);
            this.m_headerLabel.Name = "m_headerLabel";
            this.m_headerLabel.Size = new Size(519, 38);
            this.m_headerLabel.TabIndex = 41;
            this.m_headerLabel.Text = "  Kiosk Services: Marketing Optin";
            this.m_headerLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.txtCustProfileNum.Location = new Point(144, 102);
            this.txtCustProfileNum.Name = "txtCustProfileNum";
            this.txtCustProfileNum.Size = new Size(262, 20);
            this.txtCustProfileNum.TabIndex = 57;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 104);
            this.label1.Name = "label1";
            this.label1.Size = new Size(126, 13);
            this.label1.TabIndex = 56;
            this.label1.Text = "Customer Profile Number:";
            this.txtMobilePhoneNumber.Location = new Point(144, 128);
            this.txtMobilePhoneNumber.Name = "txtMobilePhoneNumber";
            this.txtMobilePhoneNumber.Size = new Size(262, 20);
            this.txtMobilePhoneNumber.TabIndex = 59;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 130);
            this.label2.Name = "label2";
            this.label2.Size = new Size(115, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "Mobile Phone Number:";
            this.cbPromptForPerks.AutoSize = true;
            this.cbPromptForPerks.Location = new Point(144, 180);
            this.cbPromptForPerks.Name = "cbPromptForPerks";
            this.cbPromptForPerks.Size = new Size(107, 17);
            this.cbPromptForPerks.TabIndex = 60;
            this.cbPromptForPerks.Text = "Prompt For Perks";
            this.cbPromptForPerks.UseVisualStyleBackColor = true;
            this.cbPromptForEarlyId.AutoSize = true;
            this.cbPromptForEarlyId.Location = new Point(144, 203);
            this.cbPromptForEarlyId.Name = "cbPromptForEarlyId";
            this.cbPromptForEarlyId.Size = new Size(117, 17);
            this.cbPromptForEarlyId.TabIndex = 61;
            this.cbPromptForEarlyId.Text = "Prompt For Early ID";
            this.cbPromptForEarlyId.UseVisualStyleBackColor = true;
            this.cbTextClubEnabled.AutoSize = true;
            this.cbTextClubEnabled.Location = new Point(144, 226);
            this.cbTextClubEnabled.Name = "cbTextClubEnabled";
            this.cbTextClubEnabled.Size = new Size(113, 17);
            this.cbTextClubEnabled.TabIndex = 62;
            this.cbTextClubEnabled.Text = "Text Club Enabled";
            this.cbTextClubEnabled.UseVisualStyleBackColor = true;
            this.cbEmailVerified.FormattingEnabled = true;
            this.cbEmailVerified.Items.AddRange(new object[3]
            {
        (object) "null",
        (object) "True",
        (object) "False"
            });
            this.cbEmailVerified.Location = new Point(144, 154);
            this.cbEmailVerified.Name = "cbEmailVerified";
            this.cbEmailVerified.Size = new Size(262, 21);
            this.cbEmailVerified.TabIndex = 63;
            this.labelEmailVerified.AutoSize = true;
            this.labelEmailVerified.Location = new Point(12, 157);
            this.labelEmailVerified.Name = "labelEmailVerified";
            this.labelEmailVerified.Size = new Size(70, 13);
            this.labelEmailVerified.TabIndex = 64;
            this.labelEmailVerified.Text = "Email Verified";
            this.emailConfirmationApiPanel.Controls.Add((Control)this.emailConfSend);
            this.emailConfirmationApiPanel.Controls.Add((Control)this.emailConfirmationAccountLabel);
            this.emailConfirmationApiPanel.Controls.Add((Control)this.emailConfAccountNumberTextbox);
            this.emailConfirmationApiPanel.Controls.Add((Control)this.emailConfirmationEmailLabel);
            this.emailConfirmationApiPanel.Controls.Add((Control)this.emailConfAddressTextbox);
            this.emailConfirmationApiPanel.Controls.Add((Control)this.emailConfirmationPanelLabel);
            this.emailConfirmationApiPanel.Location = new Point(28, 249);
            this.emailConfirmationApiPanel.Name = "panel1";
            this.emailConfirmationApiPanel.Size = new Size(378, 102);
            this.emailConfirmationApiPanel.TabIndex = 65;
            this.emailConfirmationPanelLabel.AutoSize = true;
            this.emailConfirmationPanelLabel.Location = new Point(3, 3);
            this.emailConfirmationPanelLabel.Name = "label3";
            this.emailConfirmationPanelLabel.Size = new Size(144, 13);
            this.emailConfirmationPanelLabel.TabIndex = 0;
            this.emailConfirmationPanelLabel.Text = "Email Confirmaton API Tester";
            this.emailConfAddressTextbox.Location = new Point(99, 19);
            this.emailConfAddressTextbox.Name = "emailConfAddressTextbox";
            this.emailConfAddressTextbox.Size = new Size(156, 20);
            this.emailConfAddressTextbox.TabIndex = 66;
            this.emailConfirmationEmailLabel.AutoSize = true;
            this.emailConfirmationEmailLabel.Location = new Point(3, 22);
            this.emailConfirmationEmailLabel.Name = "label4";
            this.emailConfirmationEmailLabel.Size = new Size(76, 13);
            this.emailConfirmationEmailLabel.TabIndex = 67;
            this.emailConfirmationEmailLabel.Text = "Email Address:";
            this.emailConfirmationAccountLabel.AutoSize = true;
            this.emailConfirmationAccountLabel.Location = new Point(3, 45);
            this.emailConfirmationAccountLabel.Name = "label5";
            this.emailConfirmationAccountLabel.Size = new Size(90, 13);
            this.emailConfirmationAccountLabel.TabIndex = 69;
            this.emailConfirmationAccountLabel.Text = "Account Number:";
            this.emailConfAccountNumberTextbox.Location = new Point(99, 42);
            this.emailConfAccountNumberTextbox.Name = "emailConfAccountNumberTextbox";
            this.emailConfAccountNumberTextbox.Size = new Size(156, 20);
            this.emailConfAccountNumberTextbox.TabIndex = 68;
            this.emailConfSend.Location = new Point(274, 19);
            this.emailConfSend.Name = "emailConfSend";
            this.emailConfSend.Size = new Size(75, 23);
            this.emailConfSend.TabIndex = 70;
            this.emailConfSend.Text = "Send";
            this.emailConfSend.UseVisualStyleBackColor = true;
            this.emailConfSend.Click += new EventHandler(this.OnEmailConfirmationSend);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add((Control)this.emailConfirmationApiPanel);
            this.Controls.Add((Control)this.labelEmailVerified);
            this.Controls.Add((Control)this.cbEmailVerified);
            this.Controls.Add((Control)this.cbTextClubEnabled);
            this.Controls.Add((Control)this.cbPromptForEarlyId);
            this.Controls.Add((Control)this.cbPromptForPerks);
            this.Controls.Add((Control)this.txtMobilePhoneNumber);
            this.Controls.Add((Control)this.label2);
            this.Controls.Add((Control)this.txtCustProfileNum);
            this.Controls.Add((Control)this.label1);
            this.Controls.Add((Control)this.m_headerLabel);
            this.Controls.Add((Control)this.m_liveCallCheckBox);
            this.Controls.Add((Control)this.m_commFailureCheckBox);
            this.Controls.Add((Control)this.m_confirmationStatusLabel);
            this.Controls.Add((Control)this.m_confirmationStatusComboBox);
            this.Name = nameof(MarketingOptinPreferencesPage);
            this.Size = new Size(519, 382);
            this.Load += new EventHandler(this.MarketingOptinPreferencesPage_Load);
            this.emailConfirmationApiPanel.ResumeLayout(false);
            this.emailConfirmationApiPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
