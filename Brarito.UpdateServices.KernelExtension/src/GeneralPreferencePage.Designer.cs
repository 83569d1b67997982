using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.UpdateServices.KernelExtension
{
    public class GeneralPreferencePage : System.Windows.Forms.UserControl, Brarito.KioskEngine.ComponentModel.IPreferencePageHost
    {

        #region Methods

        public GeneralPreferencePage() {
            this.InitializeComponent();
        }

        #region IPreferencePageHost

        public bool SaveValues(Brarito.KioskEngine.ComponentModel.IPreferencePage preferencePage)
        {
            m_errorProvider.SetError(m_updateManagerServiceUrlTextBox, string.Empty);
            m_errorProvider.SetError(m_updateMangerServiceTimeoutTextBox, string.Empty);
            Brarito.UpdateServices.Proxy.UpdateManagerServiceProxy.Instance.Url = m_updateManagerServiceUrlTextBox.Text;
            int timeout;
            if(!int.TryParse(m_updateMangerServiceTimeoutTextBox.Text, out timeout))
            {
                return false;
            }
            Brarito.UpdateServices.Proxy.UpdateManagerServiceProxy.Instance.Timeout = timeout;
            return true;
        }

        public void LoadValues(Brarito.KioskEngine.ComponentModel.IPreferencePage preferencePage)
        {
            m_updateManagerServiceUrlTextBox.Text = Brarito.UpdateServices.Proxy.UpdateManagerServiceProxy.Instance.Url;
            m_updateMangerServiceTimeoutTextBox.Text = Brarito.UpdateServices.Proxy.UpdateManagerServiceProxy.Instance.Timeout.ToString();
        }

        #endregion

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.m_updateMangerServiceTimeoutTextBox = new System.Windows.Forms.TextBox();
            this.m_updateManagerServiceUrlTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_liveCallCheckBox = new System.Windows.Forms.CheckBox();
            this.m_headerLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_updateMangerServiceTimeoutTextBox
            // 
            this.m_updateMangerServiceTimeoutTextBox.Location = new System.Drawing.Point(107, 109);
            this.m_updateMangerServiceTimeoutTextBox.MaxLength = 6;
            this.m_updateMangerServiceTimeoutTextBox.Name = "m_updateMangerServiceTimeoutTextBox";
            this.m_updateMangerServiceTimeoutTextBox.Size = new System.Drawing.Size(100, 20);
            this.m_updateMangerServiceTimeoutTextBox.TabIndex = 27;
            // 
            // m_updateManagerServiceUrlTextBox
            // 
            this.m_updateManagerServiceUrlTextBox.Location = new System.Drawing.Point(107, 82);
            this.m_updateManagerServiceUrlTextBox.Name = "m_updateManagerServiceUrlTextBox";
            this.m_updateManagerServiceUrlTextBox.Size = new System.Drawing.Size(399, 20);
            this.m_updateManagerServiceUrlTextBox.TabIndex = 25;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(14, 111);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(87, 13);
            this.label8.TabIndex = 26;
            this.label8.Text = "Service Timeout:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(30, 85);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(71, 13);
            this.label7.TabIndex = 24;
            this.label7.Text = "Service URL:";
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // m_liveCallCheckBox
            // 
            this.m_liveCallCheckBox.AutoSize = true;
            this.m_liveCallCheckBox.Location = new System.Drawing.Point(107, 59);
            this.m_liveCallCheckBox.Name = "m_liveCallCheckBox";
            this.m_liveCallCheckBox.Size = new System.Drawing.Size(66, 17);
            this.m_liveCallCheckBox.TabIndex = 28;
            this.m_liveCallCheckBox.Text = "Live Call";
            this.m_liveCallCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_headerLabel
            // 
            this.m_headerLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_headerLabel.BackColor = System.Drawing.Color.IndianRed;
            this.m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_headerLabel.ForeColor = System.Drawing.Color.White;
            this.m_headerLabel.Location = new System.Drawing.Point(0, 0);
            this.m_headerLabel.Name = "m_headerLabel";
            this.m_headerLabel.Size = new System.Drawing.Size(542, 38);
            this.m_headerLabel.TabIndex = 29;
            this.m_headerLabel.Text = "  Update Service: General";
            this.m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // GeneralPreferencePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_headerLabel);
            this.Controls.Add(this.m_liveCallCheckBox);
            this.Controls.Add(this.m_updateMangerServiceTimeoutTextBox);
            this.Controls.Add(this.m_updateManagerServiceUrlTextBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Name = "GeneralPreferencePage";
            this.Size = new System.Drawing.Size(542, 506);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Data Members

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox m_updateMangerServiceTimeoutTextBox;
        private System.Windows.Forms.TextBox m_updateManagerServiceUrlTextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.Windows.Forms.CheckBox m_liveCallCheckBox;
        private System.Windows.Forms.Label m_headerLabel;

        #endregion
    }
}
