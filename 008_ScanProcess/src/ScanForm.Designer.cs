namespace ScanProcess
{
    partial class ScanForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanForm));
            this.ScanPause = new System.Windows.Forms.Button();
            this.ScanCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ScanPause
            // 
            this.ScanPause.Location = new System.Drawing.Point(12, 12);
            this.ScanPause.Name = "ScanPause";
            this.ScanPause.Size = new System.Drawing.Size(150, 50);
            this.ScanPause.TabIndex = 0;
            this.ScanPause.Text = "&Pause Scanning";
            this.ScanPause.UseVisualStyleBackColor = true;
            this.ScanPause.Click += new System.EventHandler(this.ScanPause_Click);
            // 
            // ScanCancel
            // 
            this.ScanCancel.Location = new System.Drawing.Point(12, 78);
            this.ScanCancel.Name = "ScanCancel";
            this.ScanCancel.Size = new System.Drawing.Size(150, 50);
            this.ScanCancel.TabIndex = 1;
            this.ScanCancel.Text = "&Stop Scanning";
            this.ScanCancel.UseVisualStyleBackColor = true;
            this.ScanCancel.Click += new System.EventHandler(this.ScanCancel_Click);
            // 
            // ScanForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(176, 142);
            this.Controls.Add(this.ScanCancel);
            this.Controls.Add(this.ScanPause);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScanForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Activated += new System.EventHandler(this.ScanForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScanForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ScanForm_FormClosed);
            this.Load += new System.EventHandler(this.ScanForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button ScanPause;
        private System.Windows.Forms.Button ScanCancel;
    }
}
