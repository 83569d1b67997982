namespace Brarito.BrokerServices.KernelExtension
{
    partial class GeneralPreferencePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_brokerServicesTimeoutTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_brokerServicesUrlTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_headerLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_brokerServicesTimeoutTextBox
            // 
            this.m_brokerServicesTimeoutTextBox.Location = new System.Drawing.Point(196, 199);
            this.m_brokerServicesTimeoutTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.m_brokerServicesTimeoutTextBox.MaxLength = 6;
            this.m_brokerServicesTimeoutTextBox.Name = "m_brokerServicesTimeoutTextBox";
            this.m_brokerServicesTimeoutTextBox.Size = new System.Drawing.Size(180, 29);
            this.m_brokerServicesTimeoutTextBox.TabIndex = 4;
            this.m_brokerServicesTimeoutTextBox.Leave += new System.EventHandler(this.OnLeaveBrokerServicesTimeoutTextBox);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(26, 205);
            this.label4.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(160, 25);
            this.label4.TabIndex = 3;
            this.label4.Text = "Service Timeout:";
            // 
            // m_brokerServicesUrlTextBox
            // 
            this.m_brokerServicesUrlTextBox.Location = new System.Drawing.Point(196, 150);
            this.m_brokerServicesUrlTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.m_brokerServicesUrlTextBox.Name = "m_brokerServicesUrlTextBox";
            this.m_brokerServicesUrlTextBox.Size = new System.Drawing.Size(728, 29);
            this.m_brokerServicesUrlTextBox.TabIndex = 2;
            this.m_brokerServicesUrlTextBox.Leave += new System.EventHandler(this.OnLeaveBrokerServicesUrlTextBox);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(55, 155);
            this.label5.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(127, 25);
            this.label5.TabIndex = 1;
            this.label5.Text = "Service URL:";
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // m_headerLabel
            // 
            this.m_headerLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_headerLabel.BackColor = System.Drawing.Color.DarkMagenta;
            this.m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_headerLabel.ForeColor = System.Drawing.Color.White;
            this.m_headerLabel.Location = new System.Drawing.Point(0, 0);
            this.m_headerLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.m_headerLabel.Name = "m_headerLabel";
            this.m_headerLabel.Size = new System.Drawing.Size(994, 70);
            this.m_headerLabel.TabIndex = 7;
            this.m_headerLabel.Text = "  Broker Service: General";
            this.m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // GeneralPreferencePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_headerLabel);
            this.Controls.Add(this.m_brokerServicesTimeoutTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.m_brokerServicesUrlTextBox);
            this.Controls.Add(this.label5);
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "GeneralPreferencePage";
            this.Size = new System.Drawing.Size(994, 934);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox m_brokerServicesTimeoutTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox m_brokerServicesUrlTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
        private System.Windows.Forms.Label m_headerLabel;
    }
}
