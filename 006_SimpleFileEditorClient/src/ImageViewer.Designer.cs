namespace Simple.FileEditor.Client
{
  partial class ImageViewer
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
      this.imgEditHost = new System.Windows.Forms.Integration.ElementHost();
      this.imgEdit = new Simple.ImageControls.ImageEditor();
      this.SuspendLayout();
      // 
      // imgEditHost
      // 
      this.imgEditHost.Dock = System.Windows.Forms.DockStyle.Fill;
      this.imgEditHost.Location = new System.Drawing.Point(0, 0);
      this.imgEditHost.Name = "imgEditHost";
      this.imgEditHost.Size = new System.Drawing.Size(801, 548);
      this.imgEditHost.TabIndex = 0;
      this.imgEditHost.Child = this.imgEdit;
      // 
      // ImageViewer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.imgEditHost);
      this.Name = "ImageViewer";
      this.Size = new System.Drawing.Size(801, 548);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Integration.ElementHost imgEditHost;
    private Simple.ImageControls.ImageEditor imgEdit;
  }
}
