namespace Brarito.HardwareServices.KernelExtension
{
    partial class VendPreferencePage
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
            this.m_headerLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmb_vendResult = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // m_headerLabel
            // 
            this.m_headerLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_headerLabel.BackColor = System.Drawing.Color.Gold;
            this.m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_headerLabel.ForeColor = System.Drawing.Color.Black;
            this.m_headerLabel.Location = new System.Drawing.Point(0, 0);
            this.m_headerLabel.Name = "m_headerLabel";
            this.m_headerLabel.Size = new System.Drawing.Size(542, 38);
            this.m_headerLabel.TabIndex = 8;
            this.m_headerLabel.Text = "  Hardware Service: Vend";
            this.m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(15, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 16);
            this.label2.TabIndex = 15;
            this.label2.Text = "Vend Result:";
            // 
            // cmb_vendResult
            // 
            this.cmb_vendResult.FormattingEnabled = true;
            this.cmb_vendResult.Location = new System.Drawing.Point(18, 81);
            this.cmb_vendResult.Name = "cmb_vendResult";
            this.cmb_vendResult.Size = new System.Drawing.Size(180, 21);
            this.cmb_vendResult.TabIndex = 14;
            this.cmb_vendResult.SelectedValueChanged += new System.EventHandler(this.cmb_vendResult_SelectedValueChanged);
            // 
            // VendPreferencePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmb_vendResult);
            this.Controls.Add(this.m_headerLabel);
            this.Name = "VendPreferencePage";
            this.Size = new System.Drawing.Size(542, 506);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label m_headerLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmb_vendResult;
    }
}
