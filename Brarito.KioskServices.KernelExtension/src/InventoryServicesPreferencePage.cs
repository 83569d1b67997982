/*
 * A WinForms preference page that mirrors five boolean settings of the located IInventoryServices
 * into check boxes and writes each user change straight back to that service. LoadValues fills the
 * boxes while m_isLoaded is false, so the CheckedChanged handlers raised by those assignments
 * return early instead of writing the same values back. Once the flag is set, each toggle updates
 * the service at once, so SaveValues has nothing left to copy. The fraud-status and image test
 * panel is built in InitializeComponent and hidden on every load.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brarito.Core;
using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy.ComponentModel;

#endregion

namespace Brarito.KioskServices.KernelExtension
{
	public class InventoryServicesPreferencePage : UserControl, IPreferencePageHost
	{
		#region Member Variables

		/// <summary>
		/// Stays false until LoadValues has copied every service value into the check boxes; each
		/// CheckedChanged handler checks it first.
		/// </summary>
		private bool m_isLoaded;
		private IContainer components;
		private CheckBox m_enableOutOfStockDisplayCheckBox;
		private CheckBox m_simulateServerBusyCheckBox;
		private CheckBox m_simulateCommunicationsFailureCheckBox;
		private CheckBox m_liveCallCheckBox;
		private CheckBox m_enableSellThruOfNewProduct;
		private Label m_headerLabel;
		private Panel pnlFraudStatusTest;
		private Label label1;
		private TextBox txtBarcode;
		private CheckBox chkIsFraud;
		private Label label4;
		private TextBox txtFraudType;
		private Label label3;
		private TextBox txtTransactionId;
		private Label label2;
		private TextBox txtKioskId;
		private Button btnDiscFraud;
		private Label label9;
		private TextBox txtRentedKioskId;
		private Label label8;
		private TextBox txtRentDate;
		private Label label7;
		private TextBox txtCPAccountNum;
		private Label label6;
		private TextBox txtCPCustNumber;
		private Label label5;
		private TextBox txtCustomerId;
		private Label label10;
		private Label label11;
		private TextBox txtReturnDate;
		private Label label12;
		private TextBox txtDiscId;
		private Button btnUploadImage;
		private TextBox txtFileName;
		private ComboBox cboImageType;
		private Label label14;
		private Label label13;
		private TextBox txtImageBytes;
		private Label label15;
		private Label label16;
		private Panel panel3;
		private Panel panel2;
		private Panel panel1;
		private Label label17;

		#endregion

		public InventoryServicesPreferencePage()
		{
			InitializeComponent();
		}

		#region IPreferencePageHost Members

		/// <summary>
		/// Reports success without reading any control, since each check box change has already
		/// been applied by its handler.
		/// </summary>
		public bool SaveValues( IPreferencePage preferencePage )
		{
	
			return true;
		}

		public void LoadValues( IPreferencePage preferencePage )
		{
			var reds = ServiceLocator.Instance.GetService<IInventoryServices>();

			// Setting Checked raises CheckedChanged whenever the value changes, so the flag must
			// be cleared first or each assignment would write back to the service mid-load.
			m_isLoaded = false;
			m_liveCallCheckBox.Checked = reds.LiveCall;
			m_enableSellThruOfNewProduct.Checked = reds.EnableSellThryOfNew;
			m_simulateServerBusyCheckBox.Checked = reds.SimulateServerBusyError;
			m_enableOutOfStockDisplayCheckBox.Checked = reds.EnableOutOfStockDisplay;
			m_simulateCommunicationsFailureCheckBox.Checked = reds.SimulateCommunicationsFailure;
			m_isLoaded = true;
			// Hidden here rather than in InitializeComponent, so the test panel is shown in the
			// designer but not on the live page.
			pnlFraudStatusTest.Visible = false;
		}

		#endregion

		/// <summary>
		/// The five CheckedChanged handlers share one pattern: skip during load, then look up the
		/// service again and assign the box's current state to one property.
		/// </summary>
		private void OnLiveCallCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			var reds = ServiceLocator.Instance.GetService<IInventoryServices>();
			reds.LiveCall = m_liveCallCheckBox.Checked;
		}

		private void OnOutOfStockCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			var reds = ServiceLocator.Instance.GetService<IInventoryServices>();
			reds.EnableOutOfStockDisplay = m_enableOutOfStockDisplayCheckBox.Checked;
		}

		private void OnSimulateServerBusyCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			var reds = ServiceLocator.Instance.GetService<IInventoryServices>();
			reds.SimulateServerBusyError = m_simulateServerBusyCheckBox.Checked;
		}

		private void OnSellThruNewCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			var reds = ServiceLocator.Instance.GetService<IInventoryServices>();
			reds.EnableSellThryOfNew = m_enableSellThruOfNewProduct.Checked;
		}

		private void OnSimulateCommunicationsFailureCheckChanged(object sender, EventArgs e)
		{
			if (!m_isLoaded)
			{
				return;
			}

			var reds = ServiceLocator.Instance.GetService<IInventoryServices>();
			reds.SimulateCommunicationsFailure = m_simulateCommunicationsFailureCheckBox.Checked;
		}

		private void btnDiscFraud_Click(object sender, EventArgs e)
		{
		}

		//callback to display success or failure messages
		private void FraudCallback(IRemoteServiceResult result)
		{
			// Only a true Success shows the success message; any other result shows the failure
			// message.
			if (result.Success)
			{
				MessageBox.Show("Call successful");
				return;
			}

			MessageBox.Show("Call unsuccessful");
		}

		private void btnUploadImage_Click(object sender, EventArgs e)
		{
		}

		private void InventoryServicesPreferencePage_Load(object sender, EventArgs e)
		{
			// Runs on the Load event, after InitializeComponent, and fills the combo with every
			// ImageType value in enum order.
			cboImageType.DataSource = Enum.GetValues(typeof (ImageType));
		}

		protected override void Dispose(bool disposing)
		{
			// The container is released only on explicit disposal, not when called from a
			// finalizer.
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended on the page and its four panels while properties are set, and
		/// resumed at the end so it is computed once. This is also where the CheckedChanged, Click
		/// and Load handlers are attached.
		/// </summary>
		private void InitializeComponent()
		{
			m_enableOutOfStockDisplayCheckBox = new CheckBox();
			m_simulateServerBusyCheckBox = new CheckBox();
			m_simulateCommunicationsFailureCheckBox = new CheckBox();
			m_liveCallCheckBox = new CheckBox();
			m_enableSellThruOfNewProduct = new CheckBox();
			m_headerLabel = new Label();
			pnlFraudStatusTest = new Panel();
			btnUploadImage = new Button();
			txtFileName = new TextBox();
			cboImageType = new ComboBox();
			label14 = new Label();
			label13 = new Label();
			label12 = new Label();
			txtDiscId = new TextBox();
			label11 = new Label();
			txtReturnDate = new TextBox();
			label10 = new Label();
			label9 = new Label();
			txtRentedKioskId = new TextBox();
			label8 = new Label();
			txtRentDate = new TextBox();
			label7 = new Label();
			txtCPAccountNum = new TextBox();
			label6 = new Label();
			txtCPCustNumber = new TextBox();
			label5 = new Label();
			txtCustomerId = new TextBox();
			btnDiscFraud = new Button();
			chkIsFraud = new CheckBox();
			label4 = new Label();
			txtFraudType = new TextBox();
			label3 = new Label();
			txtTransactionId = new TextBox();
			label2 = new Label();
			txtKioskId = new TextBox();
			label1 = new Label();
			txtBarcode = new TextBox();
			txtImageBytes = new TextBox();
			label15 = new Label();
			label16 = new Label();
			panel1 = new Panel();
			panel2 = new Panel();
			panel3 = new Panel();
			label17 = new Label();
			pnlFraudStatusTest.SuspendLayout();
			panel1.SuspendLayout();
			panel2.SuspendLayout();
			panel3.SuspendLayout();
			SuspendLayout();

			m_enableOutOfStockDisplayCheckBox.AutoSize = true;
			m_enableOutOfStockDisplayCheckBox.Location = new Point(33, 135);
			m_enableOutOfStockDisplayCheckBox.Name = "m_enableOutOfStockDisplayCheckBox";
			m_enableOutOfStockDisplayCheckBox.Size = new Size(153, 17);
			m_enableOutOfStockDisplayCheckBox.TabIndex = 6;
			m_enableOutOfStockDisplayCheckBox.Text = "Enable out-of-stock display";
			m_enableOutOfStockDisplayCheckBox.UseVisualStyleBackColor = true;
			m_enableOutOfStockDisplayCheckBox.CheckedChanged += OnOutOfStockCheckChanged;

			m_simulateServerBusyCheckBox.AutoSize = true;
			m_simulateServerBusyCheckBox.Location = new Point(33, 103);
			m_simulateServerBusyCheckBox.Name = "m_simulateServerBusyCheckBox";
			m_simulateServerBusyCheckBox.Size = new Size(126, 17);
			m_simulateServerBusyCheckBox.TabIndex = 9;
			m_simulateServerBusyCheckBox.Text = "Simulate Server Busy";
			m_simulateServerBusyCheckBox.UseVisualStyleBackColor = true;
			m_simulateServerBusyCheckBox.CheckedChanged += OnSimulateServerBusyCheckChanged;

			m_simulateCommunicationsFailureCheckBox.AutoSize = true;
			m_simulateCommunicationsFailureCheckBox.Location = new Point(33, 80);
			m_simulateCommunicationsFailureCheckBox.Name = "m_simulateCommunicationsFailureCheckBox";
			m_simulateCommunicationsFailureCheckBox.Size = new Size(180, 17);
			m_simulateCommunicationsFailureCheckBox.TabIndex = 8;
			m_simulateCommunicationsFailureCheckBox.Text = "Simulate Communications Failure";
			m_simulateCommunicationsFailureCheckBox.UseVisualStyleBackColor = true;
			m_simulateCommunicationsFailureCheckBox.CheckedChanged += OnSimulateCommunicationsFailureCheckChanged;

			m_liveCallCheckBox.AutoSize = true;
			m_liveCallCheckBox.Location = new Point(33, 57);
			m_liveCallCheckBox.Name = "m_liveCallCheckBox";
			m_liveCallCheckBox.Size = new Size(66, 17);
			m_liveCallCheckBox.TabIndex = 5;
			m_liveCallCheckBox.Text = "Live Call";
			m_liveCallCheckBox.UseVisualStyleBackColor = true;
			m_liveCallCheckBox.CheckedChanged += OnLiveCallCheckChanged;

			m_enableSellThruOfNewProduct.AutoSize = true;
			m_enableSellThruOfNewProduct.Location = new Point(33, 169);
			m_enableSellThruOfNewProduct.Name = "m_enableSellThruOfNewProduct";
			m_enableSellThruOfNewProduct.Size = new Size(172, 17);
			m_enableSellThruOfNewProduct.TabIndex = 10;
			m_enableSellThruOfNewProduct.Text = "Enable sell thru of new product";
			m_enableSellThruOfNewProduct.UseVisualStyleBackColor = true;
			m_enableSellThruOfNewProduct.CheckedChanged += OnSellThruNewCheckChanged;

			m_headerLabel.Anchor = AnchorStyles.Top;
			m_headerLabel.BackColor = Color.DarkCyan;
			m_headerLabel.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			m_headerLabel.ForeColor = Color.White;
			m_headerLabel.Location = new Point(0, 0);
			m_headerLabel.Name = "m_headerLabel";
			m_headerLabel.Size = new Size(542, 38);
			m_headerLabel.TabIndex = 40;
			m_headerLabel.Text = "  Kiosk Services: Inventory";
			m_headerLabel.TextAlign = ContentAlignment.MiddleLeft;

			pnlFraudStatusTest.BorderStyle = BorderStyle.Fixed3D;
			pnlFraudStatusTest.Controls.Add(panel3);
			pnlFraudStatusTest.Controls.Add(panel2);
			pnlFraudStatusTest.Controls.Add(panel1);
			pnlFraudStatusTest.Controls.Add(label10);
			pnlFraudStatusTest.Location = new Point(14, 215);
			pnlFraudStatusTest.Name = "pnlFraudStatusTest";
			pnlFraudStatusTest.Size = new Size(513, 288);
			pnlFraudStatusTest.TabIndex = 41;

			btnUploadImage.Location = new Point(60, 88);
			btnUploadImage.Name = "btnUploadImage";
			btnUploadImage.Size = new Size(121, 23);
			btnUploadImage.TabIndex = 51;
			btnUploadImage.Text = "Upload Disc Image";
			btnUploadImage.UseVisualStyleBackColor = true;
			btnUploadImage.Click += btnUploadImage_Click;

			txtFileName.Location = new Point(124, 36);
			txtFileName.Name = "txtFileName";
			txtFileName.Size = new Size(100, 20);
			txtFileName.TabIndex = 50;

			cboImageType.FormattingEnabled = true;
			cboImageType.Location = new Point(124, 10);
			cboImageType.Name = "cboImageType";
			cboImageType.Size = new Size(100, 21);
			cboImageType.TabIndex = 49;

			label14.AutoSize = true;
			label14.Location = new Point(8, 39);
			label14.Name = "label14";
			label14.Size = new Size(55, 13);
			label14.TabIndex = 48;
			label14.Text = "Image File";

			label13.AutoSize = true;
			label13.Location = new Point(8, 13);
			label13.Name = "label13";
			label13.Size = new Size(63, 13);
			label13.TabIndex = 47;
			label13.Text = "Image Type";

			label12.AutoSize = true;
			label12.Location = new Point(258, 83);
			label12.Name = "label12";
			label12.Size = new Size(42, 13);
			label12.TabIndex = 46;
			label12.Text = "Disc ID";

			txtDiscId.Location = new Point(374, 80);
			txtDiscId.Name = "txtDiscId";
			txtDiscId.Size = new Size(100, 20);
			txtDiscId.TabIndex = 45;

			label11.AutoSize = true;
			label11.Location = new Point(258, 57);
			label11.Name = "label11";
			label11.Size = new Size(65, 13);
			label11.TabIndex = 44;
			label11.Text = "Return Date";

			txtReturnDate.Location = new Point(374, 54);
			txtReturnDate.Name = "txtReturnDate";
			txtReturnDate.Size = new Size(100, 20);
			txtReturnDate.TabIndex = 43;

			label10.AutoSize = true;
			label10.Location = new Point(172, 1);
			label10.Name = "label10";
			label10.Size = new Size(172, 13);
			label10.TabIndex = 42;
			label10.Text = "Update Fraud Status Test harness:";

			label9.AutoSize = true;
			label9.Location = new Point(258, 31);
			label9.Name = "label9";
			label9.Size = new Size(85, 13);
			label9.TabIndex = 19;
			label9.Text = "Rented Kiosk ID";

			txtRentedKioskId.Location = new Point(374, 28);
			txtRentedKioskId.Name = "txtRentedKioskId";
			txtRentedKioskId.Size = new Size(100, 20);
			txtRentedKioskId.TabIndex = 18;

			label8.AutoSize = true;
			label8.Location = new Point(258, 5);
			label8.Name = "label8";
			label8.Size = new Size(56, 13);
			label8.TabIndex = 17;
			label8.Text = "Rent Date";

			txtRentDate.Location = new Point(374, 2);
			txtRentDate.Name = "txtRentDate";
			txtRentDate.Size = new Size(100, 20);
			txtRentDate.TabIndex = 16;

			label7.AutoSize = true;
			label7.Location = new Point(17, 83);
			label7.Name = "label7";
			label7.Size = new Size(104, 13);
			label7.TabIndex = 15;
			label7.Text = "CP Account Number";

			txtCPAccountNum.Location = new Point(133, 80);
			txtCPAccountNum.Name = "txtCPAccountNum";
			txtCPAccountNum.Size = new Size(100, 20);
			txtCPAccountNum.TabIndex = 14;

			label6.AutoSize = true;
			label6.Location = new Point(17, 57);
			label6.Name = "label6";
			label6.Size = new Size(108, 13);
			label6.TabIndex = 13;
			label6.Text = "CP Customer Number";

			txtCPCustNumber.Location = new Point(133, 54);
			txtCPCustNumber.Name = "txtCPCustNumber";
			txtCPCustNumber.Size = new Size(100, 20);
			txtCPCustNumber.TabIndex = 12;

			label5.AutoSize = true;
			label5.Location = new Point(17, 31);
			label5.Name = "label5";
			label5.Size = new Size(60, 13);
			label5.TabIndex = 11;
			label5.Text = "CustomerId";

			txtCustomerId.Location = new Point(133, 28);
			txtCustomerId.Name = "txtCustomerId";
			txtCustomerId.Size = new Size(100, 20);
			txtCustomerId.TabIndex = 10;

			btnDiscFraud.Location = new Point(209, 104);
			btnDiscFraud.Name = "btnDiscFraud";
			btnDiscFraud.Size = new Size(114, 23);
			btnDiscFraud.TabIndex = 9;
			btnDiscFraud.Text = "Update Fraud Status";
			btnDiscFraud.UseVisualStyleBackColor = true;
			btnDiscFraud.Click += btnDiscFraud_Click;

			chkIsFraud.AutoSize = true;
			chkIsFraud.Location = new Point(24, 108);
			chkIsFraud.Name = "chkIsFraud";
			chkIsFraud.Size = new Size(64, 17);
			chkIsFraud.TabIndex = 8;
			chkIsFraud.Text = "Is Fraud";
			chkIsFraud.UseVisualStyleBackColor = true;

			label4.AutoSize = true;
			label4.Location = new Point(17, 4);
			label4.Name = "label4";
			label4.Size = new Size(61, 13);
			label4.TabIndex = 7;
			label4.Text = "Fraud Type";

			txtFraudType.Location = new Point(133, 1);
			txtFraudType.Name = "txtFraudType";
			txtFraudType.Size = new Size(100, 20);
			txtFraudType.TabIndex = 6;

			label3.AutoSize = true;
			label3.Location = new Point(17, 87);
			label3.Name = "label3";
			label3.Size = new Size(77, 13);
			label3.TabIndex = 5;
			label3.Text = "Transaction ID";

			txtTransactionId.Location = new Point(133, 84);
			txtTransactionId.Name = "txtTransactionId";
			txtTransactionId.Size = new Size(100, 20);
			txtTransactionId.TabIndex = 4;

			label2.AutoSize = true;
			label2.Location = new Point(17, 61);
			label2.Name = "label2";
			label2.Size = new Size(47, 13);
			label2.TabIndex = 3;
			label2.Text = "Kiosk ID";

			txtKioskId.Location = new Point(133, 58);
			txtKioskId.Name = "txtKioskId";
			txtKioskId.Size = new Size(100, 20);
			txtKioskId.TabIndex = 2;

			label1.AutoSize = true;
			label1.Location = new Point(17, 35);
			label1.Name = "label1";
			label1.Size = new Size(47, 13);
			label1.TabIndex = 1;
			label1.Text = "Barcode";

			txtBarcode.Location = new Point(133, 32);
			txtBarcode.Name = "txtBarcode";
			txtBarcode.Size = new Size(100, 20);
			txtBarcode.TabIndex = 0;

			txtImageBytes.Location = new Point(124, 62);
			txtImageBytes.Name = "txtImageBytes";
			txtImageBytes.Size = new Size(100, 20);
			txtImageBytes.TabIndex = 53;

			label15.AutoSize = true;
			label15.Location = new Point(8, 65);
			label15.Name = "label15";
			label15.Size = new Size(65, 13);
			label15.TabIndex = 52;
			label15.Text = "Image Bytes";

			label16.AutoSize = true;
			label16.Location = new Point(8, 52);
			label16.Name = "label16";
			label16.Size = new Size(23, 13);
			label16.TabIndex = 54;
			label16.Text = "OR";

			panel1.BorderStyle = BorderStyle.Fixed3D;
			panel1.Controls.Add(label17);
			panel1.Controls.Add(txtTransactionId);
			panel1.Controls.Add(txtBarcode);
			panel1.Controls.Add(label1);
			panel1.Controls.Add(txtKioskId);
			panel1.Controls.Add(label2);
			panel1.Controls.Add(label3);
			panel1.Location = new Point(6, 17);
			panel1.Name = "panel1";
			panel1.Size = new Size(244, 122);
			panel1.TabIndex = 55;

			panel2.BorderStyle = BorderStyle.Fixed3D;
			panel2.Controls.Add(label14);
			panel2.Controls.Add(label13);
			panel2.Controls.Add(label16);
			panel2.Controls.Add(btnUploadImage);
			panel2.Controls.Add(cboImageType);
			panel2.Controls.Add(txtImageBytes);
			panel2.Controls.Add(txtFileName);
			panel2.Controls.Add(label15);
			panel2.Location = new Point(267, 17);
			panel2.Name = "panel2";
			panel2.Size = new Size(229, 122);
			panel2.TabIndex = 56;

			panel3.BorderStyle = BorderStyle.Fixed3D;
			panel3.Controls.Add(label4);
			panel3.Controls.Add(txtFraudType);
			panel3.Controls.Add(chkIsFraud);
			panel3.Controls.Add(txtCustomerId);
			panel3.Controls.Add(label12);
			panel3.Controls.Add(btnDiscFraud);
			panel3.Controls.Add(label5);
			panel3.Controls.Add(txtDiscId);
			panel3.Controls.Add(txtCPCustNumber);
			panel3.Controls.Add(label11);
			panel3.Controls.Add(label6);
			panel3.Controls.Add(txtReturnDate);
			panel3.Controls.Add(txtCPAccountNum);
			panel3.Controls.Add(label9);
			panel3.Controls.Add(label7);
			panel3.Controls.Add(txtRentedKioskId);
			panel3.Controls.Add(txtRentDate);
			panel3.Controls.Add(label8);
			panel3.Location = new Point(6, 145);
			panel3.Name = "panel3";
			panel3.Size = new Size(496, 136);
			panel3.TabIndex = 57;

			label17.AutoSize = true;
			label17.Location = new Point(20, 0);
			label17.Name = "label17";
			label17.Size = new Size(80, 13);
			label17.TabIndex = 6;
			label17.Text = "Applies to both:";

			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(pnlFraudStatusTest);
			Controls.Add(m_headerLabel);
			Controls.Add(m_enableSellThruOfNewProduct);
			Controls.Add(m_enableOutOfStockDisplayCheckBox);
			Controls.Add(m_simulateServerBusyCheckBox);
			Controls.Add(m_simulateCommunicationsFailureCheckBox);
			Controls.Add(m_liveCallCheckBox);
			Name = "InventoryServicesPreferencePage";
			Size = new Size(542, 506);
			Load += InventoryServicesPreferencePage_Load;
			pnlFraudStatusTest.ResumeLayout(false);
			pnlFraudStatusTest.PerformLayout();
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			panel2.ResumeLayout(false);
			panel2.PerformLayout();
			panel3.ResumeLayout(false);
			panel3.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
