/*
 * Wraps an ActiveX video capture control in a Windows Forms window and exposes it through
 * Videocap, which the camera service drives while keeping the form hidden.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Brarito.HAL.ICameraPlugin.Vidcap
{
    public class Vidcapform : Form
    {
        public Vidcapform()
        {
            InitializeComponent();
        }

        public AxVIDEOCAPLib.AxVideoCap Videocap
        {
            get
            {
                return axVideoCap1;
            }
        }

        public string WorkingPath { get; set; }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Each click reuses one fixed file name, so the previous capture is deleted first; a
            // failed delete is swallowed and the snapshot still runs.
            string currentFile = Path.Combine(this.WorkingPath, "SnapAndDecode.jpg");
            try
            {
                if (File.Exists(currentFile))
                    File.Delete(currentFile);
            }
            catch (System.Exception)
            {
                // ignored
            }
            this.Videocap.SnapShotJPEG(currentFile, 100);
        }

        private void m_cameraPropertiesButton_Click(object sender, System.EventArgs e)
        {
            Videocap.ShowVideoCapturePropertyPage();
        }

        protected override void Dispose(bool disposing)
        {
            if( disposing && (components != null) )
                components.Dispose();
            base.Dispose( disposing );
        }

        /// <summary>
        /// Loads the control's saved ActiveX state from the form's resources between BeginInit and
        /// EndInit, so its properties are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Vidcapform));
            this.axVideoCap1 = new AxVIDEOCAPLib.AxVideoCap();
            ((ISupportInitialize)(this.axVideoCap1)).BeginInit();
            this.SuspendLayout();
            // 
            // axVideoCap1
            // 
            this.axVideoCap1.Enabled = true;
            this.axVideoCap1.Location = new System.Drawing.Point(12, 28);
            this.axVideoCap1.Name = "axVideoCap1";
            this.axVideoCap1.OcxState = ((AxHost.State)(resources.GetObject("axVideoCap1.OcxState")));
            this.axVideoCap1.Size = new System.Drawing.Size(640, 381);
            this.axVideoCap1.TabIndex = 0;
            // 
            // Vidcapform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(682, 466);
            this.Controls.Add(this.axVideoCap1);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "Vidcapform";
            ((ISupportInitialize)(this.axVideoCap1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;

        private AxVIDEOCAPLib.AxVideoCap axVideoCap1;
    }
}
