using System.ComponentModel;
using System.Windows.Forms;

namespace Brarito.HardwareServices.KernelExtension
{
	partial class DeviceServiceGeneralPage
	{
		private IContainer components;
        private Panel panelTopHeader;
        private Label labelHeader;
		private CheckBox cbLiveCall;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panelTopHeader = new System.Windows.Forms.Panel();
			this.labelHeader = new System.Windows.Forms.Label();
			this.cbLiveCall = new System.Windows.Forms.CheckBox();
			this.panelTopHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelTopHeader
			// 
			this.panelTopHeader.BackColor = System.Drawing.Color.ForestGreen;
			this.panelTopHeader.Controls.Add(this.labelHeader);
			this.panelTopHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTopHeader.Location = new System.Drawing.Point(0, 0);
			this.panelTopHeader.Name = "panelTopHeader";
			this.panelTopHeader.Size = new System.Drawing.Size(521, 38);
			this.panelTopHeader.TabIndex = 2;
			// 
			// labelHeader
			// 
			this.labelHeader.AutoSize = true;
			this.labelHeader.BackColor = System.Drawing.Color.ForestGreen;
			this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelHeader.Location = new System.Drawing.Point(3, 6);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(260, 25);
			this.labelHeader.TabIndex = 0;
			this.labelHeader.Text = "Device Service General";
			// 
			// cbLiveCall
			// 
			this.cbLiveCall.AutoSize = true;
			this.cbLiveCall.Location = new System.Drawing.Point(20, 57);
			this.cbLiveCall.Name = "cbLiveCall";
			this.cbLiveCall.Size = new System.Drawing.Size(156, 17);
			this.cbLiveCall.TabIndex = 3;
			this.cbLiveCall.Text = "Live Call (off uses simulator)";
			this.cbLiveCall.UseVisualStyleBackColor = true;
			this.cbLiveCall.CheckedChanged += new System.EventHandler(this.cbLiveCall_CheckedChanged);
			// 
			// DeviceServiceGeneralPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cbLiveCall);
			this.Controls.Add(this.panelTopHeader);
			this.Name = "DeviceServiceGeneralPage";
			this.Size = new System.Drawing.Size(521, 319);
			this.panelTopHeader.ResumeLayout(false);
			this.panelTopHeader.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
