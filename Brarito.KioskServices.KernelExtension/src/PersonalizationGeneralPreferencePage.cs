/*
 * Edits the settings of the PersonalizationServicesProxySimulator singleton from a preference
 * page. LoadValues copies the simulator's two flags and three strings into the controls, and
 * SaveValues copies only the three strings back. The two check box handlers write their flag to
 * the simulator at once. The live-call handler also swaps which object the ServiceLocator returns
 * for IPersonalizationServices. Each of these methods reads the singleton first and does nothing
 * when it is null.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskServices.Proxy;
using Brarito.KioskServices.Proxy.ComponentModel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Brarito.KioskServices.KernelExtension
{
    /// <summary>
    /// Preference page for the personalization service, holding the live/simulator switch and the
    /// simulator's test login e-mail, customer profile number and mobile phone number.
    /// </summary>
    public class PersonalizationGeneralPreferencePage : UserControl, IPreferencePageHost
    {
        #region Member Variables ...

        private IContainer components;
        private CheckBox cb_simulateSuccess;
        /// <summary>
        /// Mirrors the simulator's LiveCall flag; toggling it changes the registered
        /// personalization service, not just a stored setting.
        /// </summary>
        private CheckBox cb_LiveCall;
        private Label m_headerLabel;
        /// <summary>
        /// The three text boxes hold the simulator's CustomerProfileNumber, MobilePhoneNumber and
        /// LoginEmail, and reach it only through SaveValues.
        /// </summary>
        private TextBox tb_CustProfileNum;
        private Label label1;
        private TextBox tb_MobilePhoneNumber;
        private Label label2;
        private TextBox tb_loginEmail;
        private Label label4;

        #endregion

        #region Constructors ...

        public PersonalizationGeneralPreferencePage()
        {
            // The CheckedChanged handlers are attached here, so the check boxes start unchecked
            // and the text boxes empty until LoadValues runs.
            InitializeComponent();
        }

        #endregion

        #region Methods ...

        /// <summary>
        /// Implemented from <see cref="T:Brarito.KioskEngine.ComponentModel.IPreferencePageHost" /> Loads page values into the user control.
        /// </summary>
        /// <param name="preferencePage">The page.</param>
        public void LoadValues(IPreferencePage preferencePage)
        {
            PersonalizationServicesProxySimulator instance = PersonalizationServicesProxySimulator.Instance;
            // Without a simulator the controls keep their designer defaults.
            if (instance == null)
                return;
            // Setting Checked raises CheckedChanged when the value differs, so loading runs the
            // handlers and can re-register the personalization service.
            cb_LiveCall.Checked = instance.LiveCall;
            // The handlers write each box's value back to the same property it was just read from,
            // so the flags on the instance end unchanged.
            cb_simulateSuccess.Checked = instance.SimulateSuccess;
            // No handlers are attached to the text boxes, so these assignments only fill the
            // fields.
            this.tb_loginEmail.Text = instance.LoginEmail;
            this.tb_CustProfileNum.Text = instance.CustomerProfileNumber;
            this.tb_MobilePhoneNumber.Text = instance.MobilePhoneNumber;
        }

        /// <summary>
        /// Implemented from <see cref="T:Brarito.KioskEngine.ComponentModel.IPreferencePageHost" /> Saves the page values.
        /// </summary>
        /// <param name="preferencePage">The page.</param>
        /// <returns>
        /// TRUE if we should save
        /// </returns>
        public bool SaveValues(IPreferencePage preferencePage)
        {
            PersonalizationServicesProxySimulator instance = PersonalizationServicesProxySimulator.Instance;
            // With no simulator instance nothing is written and false is returned.
            if (instance == null)
                return false;
            // Only the text fields are written here; the two check boxes take effect as soon as
            // they are toggled, not on save.
            instance.LoginEmail = this.tb_loginEmail.Text;
            instance.CustomerProfileNumber = this.tb_CustProfileNum.Text;
            instance.MobilePhoneNumber = this.tb_MobilePhoneNumber.Text;
            // The text is copied as typed, empty strings included, with no format check on the
            // e-mail or numbers.
            return true;
        }

        #endregion

        #region Event Handlers ...

        /// <summary>
        /// Runs on user clicks and also from LoadValues when the stored flag differs from the box.
        /// </summary>
        private void OnLiveCallChanged(object sender, EventArgs e)
        {
            PersonalizationServicesProxySimulator instance = PersonalizationServicesProxySimulator.Instance;
            if (instance == null)
                return;
            // The flag is stored before the registration swap, so the test on instance.LiveCall
            // below sees the box's new state.
            instance.LiveCall = cb_LiveCall.Checked;

            // The registration is replaced on every toggle, so IPersonalizationServices resolves
            // to the live proxy while the box is checked and to the simulator otherwise.
            Brarito.Core.ServiceLocator.Instance.RemoveService(typeof(Brarito.KioskServices.Proxy.ComponentModel.IPersonalizationServices));
            // For example, checking the box sets LiveCall to true and registers
            // PersonalizationServicesProxy.Instance; unchecking registers the simulator itself
            // again.
            if (instance.LiveCall) //Go Live
                Brarito.Core.ServiceLocator.Instance.AddService(typeof(Brarito.KioskServices.Proxy.ComponentModel.IPersonalizationServices), Brarito.KioskServices.Proxy.PersonalizationServicesProxy.Instance);
            else //Simulator Mode
                Brarito.Core.ServiceLocator.Instance.AddService(typeof(Brarito.KioskServices.Proxy.ComponentModel.IPersonalizationServices), Brarito.KioskServices.Proxy.PersonalizationServicesProxySimulator.Instance);
        }

        /// <summary>
        /// Like the live-call handler, this also fires during LoadValues when the stored value
        /// differs.
        /// </summary>
        private void OnSimulateSuccessChanged(object sender, EventArgs e)
        {
            PersonalizationServicesProxySimulator instance = PersonalizationServicesProxySimulator.Instance;
            if (instance == null)
                return;
            // Only the simulator's flag changes here; the service registration is left as it is.
            instance.SimulateSuccess = cb_simulateSuccess.Checked;
        }

        #endregion

        #region Designer Ignore

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call disposes the child controls added in InitializeComponent, since they
            // are in this control's Controls collection.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cb_simulateSuccess = new System.Windows.Forms.CheckBox();
            this.cb_LiveCall = new System.Windows.Forms.CheckBox();
            this.m_headerLabel = new System.Windows.Forms.Label();
            this.tb_CustProfileNum = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_MobilePhoneNumber = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_loginEmail = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cb_simulateSuccess
            // 
            this.cb_simulateSuccess.AutoSize = true;
            this.cb_simulateSuccess.Location = new System.Drawing.Point(19, 85);
            this.cb_simulateSuccess.Name = "cb_simulateSuccess";
            this.cb_simulateSuccess.Size = new System.Drawing.Size(110, 17);
            this.cb_simulateSuccess.TabIndex = 68;
            this.cb_simulateSuccess.Text = "Simulate Success";
            this.cb_simulateSuccess.UseVisualStyleBackColor = true;
            this.cb_simulateSuccess.CheckedChanged += new System.EventHandler(this.OnSimulateSuccessChanged);
            // 
            // cb_LiveCall
            // 
            this.cb_LiveCall.AutoSize = true;
            this.cb_LiveCall.Location = new System.Drawing.Point(19, 53);
            this.cb_LiveCall.Name = "cb_LiveCall";
            this.cb_LiveCall.Size = new System.Drawing.Size(66, 17);
            this.cb_LiveCall.TabIndex = 67;
            this.cb_LiveCall.Text = "Live Call";
            this.cb_LiveCall.UseVisualStyleBackColor = true;
            this.cb_LiveCall.CheckedChanged += new System.EventHandler(this.OnLiveCallChanged);
            // 
            // m_headerLabel
            // 
            this.m_headerLabel.Anchor = AnchorStyles.Top;
            this.m_headerLabel.BackColor = System.Drawing.Color.DarkCyan;
            this.m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.m_headerLabel.ForeColor = System.Drawing.Color.White;
            this.m_headerLabel.Location = new System.Drawing.Point(1, 0);
            this.m_headerLabel.Name = "m_headerLabel";
            this.m_headerLabel.Size = new System.Drawing.Size(542, 38);
            this.m_headerLabel.TabIndex = 66;
            this.m_headerLabel.Text = "Personalization Services: General";
            this.m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tb_CustProfileNum
            // 
            this.tb_CustProfileNum.Location = new System.Drawing.Point(191, 143);
            this.tb_CustProfileNum.Name = "tb_CustProfileNum";
            this.tb_CustProfileNum.Size = new System.Drawing.Size(236, 20);
            this.tb_CustProfileNum.TabIndex = 70;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 146);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(126, 13);
            this.label1.TabIndex = 69;
            this.label1.Text = "Customer Profile Number:";
            // 
            // tb_MobilePhoneNumber
            // 
            this.tb_MobilePhoneNumber.Location = new System.Drawing.Point(191, 169);
            this.tb_MobilePhoneNumber.Name = "tb_MobilePhoneNumber";
            this.tb_MobilePhoneNumber.Size = new System.Drawing.Size(236, 20);
            this.tb_MobilePhoneNumber.TabIndex = 72;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 172);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(115, 13);
            this.label2.TabIndex = 71;
            this.label2.Text = "Mobile Phone Number:";
            // 
            // tb_loginEmail
            // 
            this.tb_loginEmail.Location = new System.Drawing.Point(191, 117);
            this.tb_loginEmail.Name = "tb_loginEmail";
            this.tb_loginEmail.Size = new System.Drawing.Size(236, 20);
            this.tb_loginEmail.TabIndex = 74;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 120);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 13);
            this.label4.TabIndex = 73;
            this.label4.Text = "Login Email:";
            // 
            // PersonalizationGeneralPreferencePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tb_loginEmail);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tb_MobilePhoneNumber);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb_CustProfileNum);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cb_simulateSuccess);
            this.Controls.Add(this.cb_LiveCall);
            this.Controls.Add(this.m_headerLabel);
            this.Name = "PersonalizationGeneralPreferencePage";
            this.Size = new System.Drawing.Size(534, 361);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
