namespace BarcodeConfigurator
{
    partial class CCheckBoxesControl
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
            this.fpnlMainPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // fpnlMainPanel
            // 
            this.fpnlMainPanel.AutoSize = true;
            this.fpnlMainPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.fpnlMainPanel.Location = new System.Drawing.Point(0, 0);
            this.fpnlMainPanel.Name = "fpnlMainPanel";
            this.fpnlMainPanel.Size = new System.Drawing.Size(251, 0);
            this.fpnlMainPanel.TabIndex = 0;
            this.fpnlMainPanel.Resize += new System.EventHandler(this.fpnlMainPanel_Resize);
            // 
            // CCheckBoxesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fpnlMainPanel);
            this.Name = "CCheckBoxesControl";
            this.Size = new System.Drawing.Size(251, 12);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #region Control Variables

        private System.Windows.Forms.FlowLayoutPanel fpnlMainPanel;

        #endregion
    }
}
