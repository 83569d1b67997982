namespace Brarito.HardwareServices.KernelExtension
{
    partial class HardwareStatePage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_headerLabel = new System.Windows.Forms.Label();
            this.cmb_cameraGeneration = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmb_barcodeDecoder = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxReadAttempts = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.textBoxBarcodesRead = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxSecureBarcodesRead = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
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
            this.m_headerLabel.TabIndex = 7;
            this.m_headerLabel.Text = "  Hardware Service: Hardware State";
            this.m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmb_cameraGeneration
            // 
            this.cmb_cameraGeneration.FormattingEnabled = true;
            this.cmb_cameraGeneration.Location = new System.Drawing.Point(125, 55);
            this.cmb_cameraGeneration.Name = "cmb_cameraGeneration";
            this.cmb_cameraGeneration.Size = new System.Drawing.Size(140, 21);
            this.cmb_cameraGeneration.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Camera Generation:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Barcode Decoder:";
            // 
            // cmb_barcodeDecoder
            // 
            this.cmb_barcodeDecoder.FormattingEnabled = true;
            this.cmb_barcodeDecoder.Location = new System.Drawing.Point(125, 82);
            this.cmb_barcodeDecoder.Name = "cmb_barcodeDecoder";
            this.cmb_barcodeDecoder.Size = new System.Drawing.Size(140, 21);
            this.cmb_barcodeDecoder.TabIndex = 11;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(18, 138);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(269, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Camera Read Stats (used in barcode tracking)";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 162);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Read Attempts:";
            // 
            // textBoxReadAttempts
            // 
            this.textBoxReadAttempts.Location = new System.Drawing.Point(151, 159);
            this.textBoxReadAttempts.Name = "textBoxReadAttempts";
            this.textBoxReadAttempts.Size = new System.Drawing.Size(46, 20);
            this.textBoxReadAttempts.TabIndex = 14;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // textBoxBarcodesRead
            // 
            this.textBoxBarcodesRead.Location = new System.Drawing.Point(151, 185);
            this.textBoxBarcodesRead.Name = "textBoxBarcodesRead";
            this.textBoxBarcodesRead.Size = new System.Drawing.Size(46, 20);
            this.textBoxBarcodesRead.TabIndex = 17;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 188);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 13);
            this.label5.TabIndex = 16;
            this.label5.Text = "Barcodes Read:";
            // 
            // textBoxSecureBarcodesRead
            // 
            this.textBoxSecureBarcodesRead.Location = new System.Drawing.Point(151, 211);
            this.textBoxSecureBarcodesRead.Name = "textBoxSecureBarcodesRead";
            this.textBoxSecureBarcodesRead.Size = new System.Drawing.Size(46, 20);
            this.textBoxSecureBarcodesRead.TabIndex = 19;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(18, 214);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(121, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "Secure Barcodes Read:";
            // 
            // HardwareStatePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxSecureBarcodesRead);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textBoxBarcodesRead);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxReadAttempts);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmb_barcodeDecoder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmb_cameraGeneration);
            this.Controls.Add(this.m_headerLabel);
            this.Name = "HardwareStatePage";
            this.Size = new System.Drawing.Size(542, 506);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_headerLabel;
        private System.Windows.Forms.ComboBox cmb_cameraGeneration;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmb_barcodeDecoder;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxReadAttempts;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.TextBox textBoxBarcodesRead;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxSecureBarcodesRead;
        private System.Windows.Forms.Label label6;
    }
}
