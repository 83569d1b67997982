/*
 * Edits a promotion service obtained from ServiceLocator. LoadValues fills the two enum
 * drop-downs, three flag check boxes and a promo-code list from the service. After that, each
 * check-box handler sets its flag on the service, and Add or Remove rebuild the service's
 * PromoCodes array from the list view rows through SavePromoCodes. The m_isLoaded flag is shared
 * by all handlers so that load-time events do not write back, which means LoadValues must run
 * before any edit reaches the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.Rental.Model;

namespace Brarito.KioskServices.KernelExtension
{
    /// <summary>
    /// Settings page for the promotion service. Each control writes straight to IPromotionServices
    /// when it changes, so there is no pending state to save.
    /// </summary>
    public class PromotionServicesPreferencePage : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// False from construction until the end of the first LoadValues, so check-box events
        /// raised before then leave the service untouched.
        /// </summary>
        private bool m_isLoaded;
        private IContainer components;
        private TextBox m_amountTextBox;
        private Label label4;
        private CheckBox m_simulateServerBusyCheckBox;
        /// <summary>
        /// Shows validation messages beside the code and amount boxes in OnAdd, and an empty
        /// message clears a marker.
        /// </summary>
        private ErrorProvider m_errorProvider;
        private CheckBox m_simulateCommunicationsFailureCheckBox;
        private Button m_removeButton;
        private Button m_addButton;
        private ComboBox m_responseTypeComboBox;
        private Label label3;
        private TextBox m_codeTextBox;
        /// <summary>
        /// Each row holds four texts in column order (code, amount, intent, response type),
        /// matching fields 0 to 3 of the stored strings.
        /// </summary>
        private ListView m_promoCodeListView;
        private ColumnHeader m_codeColumnHeader;
        private ColumnHeader m_amountColumnHeader;
        private ColumnHeader m_responseTypeColumnHeader;
        private CheckBox m_liveCallCheckBox;
        private Label label2;
        private Label label1;
        private Label label5;
        private ComboBox m_promoIntentComboBox;
        private ColumnHeader m_promoIntentColumnHeader;
        private Label m_headerLabel;

        /// <summary>
        /// Only builds the controls, and nothing is read from the service until LoadValues runs.
        /// </summary>
        public PromotionServicesPreferencePage() => InitializeComponent();

        /// <summary>
        /// Returns true with nothing to write, because every handler has already pushed its change
        /// to the service.
        /// </summary>
        public bool SaveValues(IPreferencePage preferencePage) => true;

        /// <summary>
        /// Safe to call again, because the drop-downs and the list are cleared before they are
        /// refilled, so repeated loads do not duplicate entries.
        /// </summary>
        public void LoadValues(IPreferencePage preferencePage)
        {
            // Stays false while the controls are filled, so the CheckedChanged events raised below
            // do not write the loaded values back to the service.
            m_isLoaded = false;
            // Items are enum member names, so SelectedItem.ToString() in OnAdd stores a member
            // name, not a number.
            m_responseTypeComboBox.Items.Clear();
            foreach (string name in Enum.GetNames(typeof (PromotionValidationResponse)))
                m_responseTypeComboBox.Items.Add(name);
            m_promoIntentComboBox.Items.Clear();
            foreach (string name in Enum.GetNames(typeof (PromotionIntentCode)))
                m_promoIntentComboBox.Items.Add(name);
            // Fetched once here, while each handler fetches the service again on every change.
            IPromotionServices service = ServiceLocator.Instance.GetService<IPromotionServices>();
            // Needs both enums to have at least one name. OnAdd also relies on SelectedItem being
            // non-null.
            m_responseTypeComboBox.SelectedIndex = 0;
            m_promoIntentComboBox.SelectedIndex = 0;
            // These sets may raise CheckedChanged, which the handlers ignore because m_isLoaded is
            // still false.
            m_liveCallCheckBox.Checked = service.LiveCall;
            m_simulateServerBusyCheckBox.Checked = service.SimulateServerBusyError;
            m_simulateCommunicationsFailureCheckBox.Checked = service.SimulateCommunicationsFailure;
            // BeginUpdate and EndUpdate hold off repainting while all rows are rebuilt.
            m_promoCodeListView.BeginUpdate();
            m_promoCodeListView.Items.Clear();
            foreach (string promoCode in service.PromoCodes)
            {
                // Stored form is "code|amount|intent|response". RemoveEmptyEntries drops empty
                // fields, so "A||X|Y" yields three parts and is skipped. Parts past the fourth are
                // ignored.
                string[] strArray = promoCode.Split(new char[1] {'|'}, StringSplitOptions.RemoveEmptyEntries);
                if (strArray.Length >= 4)
                {
                    ListViewItem listViewItem = new ListViewItem(strArray[0]);
                    listViewItem.SubItems.Add(strArray[1]);
                    listViewItem.SubItems.Add(strArray[2]);
                    listViewItem.SubItems.Add(strArray[3]);
                    m_promoCodeListView.Items.Add(listViewItem);
                }
            }
            m_promoCodeListView.EndUpdate();
            m_isLoaded = true;
        }

        private void OnAdd(object sender, EventArgs e)
        {
            // Both markers are cleared first so a message from an earlier failed attempt does not
            // stay after a later attempt passes.
            m_errorProvider.SetError(m_codeTextBox, string.Empty);
            m_errorProvider.SetError(m_amountTextBox, string.Empty);
            // Only empty text is rejected, so whitespace-only text passes, and a code already in
            // the list is added again as a separate row.
            if (string.IsNullOrEmpty(m_codeTextBox.Text))
            {
                m_errorProvider.SetError(m_codeTextBox, "Promotion Code is a required value.");
            }
            else
            {
                decimal result;
                // Amount is parsed with the current culture only to check it. The typed text, such
                // as "5.50", is what gets stored.
                if (string.IsNullOrEmpty(m_amountTextBox.Text) || !decimal.TryParse(m_amountTextBox.Text, out result))
                {
                    m_errorProvider.SetError(m_amountTextBox,
                        "Amount is a required value; it must be a valid decimal value.");
                }
                else
                {
                    ListViewItem value = new ListViewItem(m_codeTextBox.Text);
                    value.SubItems.Add(m_amountTextBox.Text);
                    // Subitems are added as amount, intent, response, which is the same order
                    // SavePromoCodes writes and LoadValues reads.
                    value.SubItems.Add(m_promoIntentComboBox.SelectedItem.ToString());
                    value.SubItems.Add(m_responseTypeComboBox.SelectedItem.ToString());
                    m_promoCodeListView.Items.Add(value);
                    // Every add rewrites the whole list on the service.
                    SavePromoCodes();
                    // Inputs are cleared only on success, so on failure the typed text stays for
                    // correction, and the combo selections always stay.
                    m_codeTextBox.Clear();
                    m_amountTextBox.Clear();
                    m_codeTextBox.Focus();
                }
            }
        }

        private void OnRemove(object sender, EventArgs e)
        {
            // With nothing selected there is nothing to save, so the service is not touched.
            if (m_promoCodeListView.SelectedItems.Count == 0)
                return;
            foreach (ListViewItem selectedItem in m_promoCodeListView.SelectedItems)
                m_promoCodeListView.Items.Remove(selectedItem);
            // One save runs after all selected rows are gone, so removing several rows rewrites
            // the array once.
            SavePromoCodes();
        }

        /// <summary>
        /// Remove is only possible while something is selected.
        /// </summary>
        private void OnSelectedPromoCodeChanged(object sender, EventArgs e) =>
            m_removeButton.Enabled = m_promoCodeListView.SelectedItems.Count > 0;

        private void OnLiveCallCheckChanged(object sender, EventArgs e)
        {
            // Ignores the change while LoadValues is setting Checked.
            if (!m_isLoaded)
                return;
            // Each change goes to the service immediately, which is why SaveValues has nothing
            // left to do.
            ServiceLocator.Instance.GetService<IPromotionServices>().LiveCall = m_liveCallCheckBox.Checked;
        }

        private void OnSimulateServerBusyCheckChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded)
                return;
            // Uses the same load guard and immediate write as the live-call handler.
            ServiceLocator.Instance.GetService<IPromotionServices>().SimulateServerBusyError =
                m_simulateServerBusyCheckBox.Checked;
        }

        private void OnSimulateCommunicationsFailureCheckChanged(object sender, EventArgs e)
        {
            if (!m_isLoaded)
                return;
            ServiceLocator.Instance.GetService<IPromotionServices>().SimulateCommunicationsFailure =
                m_simulateCommunicationsFailureCheckBox.Checked;
        }

        /// <summary>
        /// Replaces the service's whole PromoCodes array, in the same four-field form LoadValues
        /// reads. A '|' inside any field would split into extra parts on reload.
        /// </summary>
        private void SavePromoCodes()
        {
            // Rows are written in list view order, and an empty list gives an empty array.
            List<string> stringList = new List<string>();
            foreach (ListViewItem listViewItem in m_promoCodeListView.Items)
                stringList.Add(string.Format("{0}|{1}|{2}|{3}", listViewItem.SubItems[0].Text,
                    listViewItem.SubItems[1].Text, listViewItem.SubItems[2].Text, listViewItem.SubItems[3].Text));
            // The assignment replaces the service's array, so any stored entry not shown as a row
            // is dropped, including strings LoadValues skipped for having fewer than four parts.
            ServiceLocator.Instance.GetService<IPromotionServices>().PromoCodes = stringList.ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the ErrorProvider, while child controls are disposed by the base
            // class.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, sets positions and tab order, and wires the CheckedChanged, Click
        /// and SelectedIndexChanged events to the handlers above. The Remove button starts disabled
        /// until a row is selected.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            m_amountTextBox = new TextBox();
            label4 = new Label();
            m_simulateServerBusyCheckBox = new CheckBox();
            m_errorProvider = new ErrorProvider(components);
            m_simulateCommunicationsFailureCheckBox = new CheckBox();
            m_removeButton = new Button();
            m_addButton = new Button();
            m_responseTypeComboBox = new ComboBox();
            label3 = new Label();
            m_codeTextBox = new TextBox();
            m_codeColumnHeader = new ColumnHeader();
            m_promoCodeListView = new ListView();
            m_amountColumnHeader = new ColumnHeader();
            m_promoIntentColumnHeader = new ColumnHeader();
            m_responseTypeColumnHeader = new ColumnHeader();
            m_liveCallCheckBox = new CheckBox();
            label2 = new Label();
            label1 = new Label();
            m_promoIntentComboBox = new ComboBox();
            label5 = new Label();
            m_headerLabel = new Label();
            ((ISupportInitialize) m_errorProvider).BeginInit();
            SuspendLayout();
            m_amountTextBox.Location = new System.Drawing.Point(114, 164);
            m_amountTextBox.Name = "m_amountTextBox";
            m_amountTextBox.Size = new System.Drawing.Size(80, 20);
            m_amountTextBox.TabIndex = 6;
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(64, 168);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(46, 13);
            label4.TabIndex = 5;
            label4.Text = "Amount:";
            m_simulateServerBusyCheckBox.AutoSize = true;
            m_simulateServerBusyCheckBox.Location = new System.Drawing.Point(28, 100);
            m_simulateServerBusyCheckBox.Name = "m_simulateServerBusyCheckBox";
            m_simulateServerBusyCheckBox.Size = new System.Drawing.Size(126, 17);
            m_simulateServerBusyCheckBox.TabIndex = 2;
            m_simulateServerBusyCheckBox.Text = "Simulate Server Busy";
            m_simulateServerBusyCheckBox.UseVisualStyleBackColor = true;
            m_simulateServerBusyCheckBox.CheckedChanged += OnSimulateServerBusyCheckChanged;
            m_errorProvider.ContainerControl = this;
            m_simulateCommunicationsFailureCheckBox.AutoSize = true;
            m_simulateCommunicationsFailureCheckBox.Location = new System.Drawing.Point(28, 77);
            m_simulateCommunicationsFailureCheckBox.Name = "m_simulateCommunicationsFailureCheckBox";
            m_simulateCommunicationsFailureCheckBox.Size = new System.Drawing.Size(180, 17);
            m_simulateCommunicationsFailureCheckBox.TabIndex = 1;
            m_simulateCommunicationsFailureCheckBox.Text = "Simulate Communications Failure";
            m_simulateCommunicationsFailureCheckBox.UseVisualStyleBackColor = true;
            m_simulateCommunicationsFailureCheckBox.CheckedChanged += OnSimulateCommunicationsFailureCheckChanged;
            m_removeButton.Enabled = false;
            m_removeButton.Location = new System.Drawing.Point(21, 469);
            m_removeButton.Name = "m_removeButton";
            m_removeButton.Size = new System.Drawing.Size(75, 23);
            m_removeButton.TabIndex = 12;
            m_removeButton.Text = "Remove";
            m_removeButton.UseVisualStyleBackColor = true;
            m_removeButton.Click += OnRemove;
            m_addButton.Location = new System.Drawing.Point(380, 216);
            m_addButton.Name = "m_addButton";
            m_addButton.Size = new System.Drawing.Size(75, 23);
            m_addButton.TabIndex = 9;
            m_addButton.Text = "Add";
            m_addButton.UseVisualStyleBackColor = true;
            m_addButton.Click += OnAdd;
            m_responseTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_responseTypeComboBox.FormattingEnabled = true;
            m_responseTypeComboBox.Location = new System.Drawing.Point(114, 216);
            m_responseTypeComboBox.Name = "m_responseTypeComboBox";
            m_responseTypeComboBox.Size = new System.Drawing.Size(260, 21);
            m_responseTypeComboBox.TabIndex = 8;
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(23, 219);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(85, 13);
            label3.TabIndex = 7;
            label3.Text = "Response Type:";
            m_codeTextBox.Location = new System.Drawing.Point(114, 139);
            m_codeTextBox.MaxLength = 64;
            m_codeTextBox.Name = "m_codeTextBox";
            m_codeTextBox.Size = new System.Drawing.Size(148, 20);
            m_codeTextBox.TabIndex = 4;
            m_codeColumnHeader.Text = "Code";
            m_codeColumnHeader.Width = 115;
            m_promoCodeListView.Columns.AddRange(new ColumnHeader[4]
            {
              m_codeColumnHeader,
              m_amountColumnHeader,
              m_promoIntentColumnHeader,
              m_responseTypeColumnHeader
            });
            m_promoCodeListView.FullRowSelect = true;
            m_promoCodeListView.Location = new System.Drawing.Point(21, 267);
            m_promoCodeListView.Name = "m_promoCodeListView";
            m_promoCodeListView.Size = new System.Drawing.Size(499, 196);
            m_promoCodeListView.TabIndex = 11;
            m_promoCodeListView.UseCompatibleStateImageBehavior = false;
            m_promoCodeListView.View = View.Details;
            m_promoCodeListView.SelectedIndexChanged += OnSelectedPromoCodeChanged;
            m_amountColumnHeader.Text = "Amount";
            m_amountColumnHeader.TextAlign = HorizontalAlignment.Right;
            m_amountColumnHeader.Width = 75;
            m_promoIntentColumnHeader.Text = "Intent";
            m_promoIntentColumnHeader.Width = 130;
            m_responseTypeColumnHeader.Text = "Response Type";
            m_responseTypeColumnHeader.Width = 150;
            m_liveCallCheckBox.AutoSize = true;
            m_liveCallCheckBox.Location = new System.Drawing.Point(28, 54);
            m_liveCallCheckBox.Name = "m_liveCallCheckBox";
            m_liveCallCheckBox.Size = new System.Drawing.Size(66, 17);
            m_liveCallCheckBox.TabIndex = 0;
            m_liveCallCheckBox.Text = "Live Call";
            m_liveCallCheckBox.UseVisualStyleBackColor = true;
            m_liveCallCheckBox.CheckedChanged += OnLiveCallCheckChanged;
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(75, 142);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(35, 13);
            label2.TabIndex = 3;
            label2.Text = "Code:";
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(18, 250);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(90, 13);
            label1.TabIndex = 10;
            label1.Text = "Promotion Codes:";
            m_promoIntentComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_promoIntentComboBox.FormattingEnabled = true;
            m_promoIntentComboBox.Location = new System.Drawing.Point(114, 189);
            m_promoIntentComboBox.Name = "m_promoIntentComboBox";
            m_promoIntentComboBox.Size = new System.Drawing.Size(260, 21);
            m_promoIntentComboBox.TabIndex = 13;
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(23, 197);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(70, 13);
            label5.TabIndex = 14;
            label5.Text = "Promo Intent:";
            m_headerLabel.Anchor = AnchorStyles.Top;
            m_headerLabel.BackColor = System.Drawing.Color.DarkCyan;
            m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            m_headerLabel.ForeColor = System.Drawing.Color.White;
            m_headerLabel.Location = new System.Drawing.Point(0, 0);
            m_headerLabel.Name = "m_headerLabel";
            m_headerLabel.Size = new System.Drawing.Size(542, 38);
            m_headerLabel.TabIndex = 42;
            m_headerLabel.Text = "  Kiosk Services: Promotion Authorization";
            m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_headerLabel);
            Controls.Add(label5);
            Controls.Add(m_promoIntentComboBox);
            Controls.Add(m_amountTextBox);
            Controls.Add(label4);
            Controls.Add(m_simulateServerBusyCheckBox);
            Controls.Add(m_simulateCommunicationsFailureCheckBox);
            Controls.Add(m_removeButton);
            Controls.Add(m_addButton);
            Controls.Add(m_responseTypeComboBox);
            Controls.Add(label3);
            Controls.Add(m_codeTextBox);
            Controls.Add(m_promoCodeListView);
            Controls.Add(m_liveCallCheckBox);
            Controls.Add(label2);
            Controls.Add(label1);
            Name = nameof(PromotionServicesPreferencePage);
            Size = new System.Drawing.Size(542, 506);
            ((ISupportInitialize) m_errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
