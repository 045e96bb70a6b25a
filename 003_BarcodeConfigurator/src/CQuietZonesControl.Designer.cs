namespace BarcodeConfigurator
{
    partial class CQuietZonesControl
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CQuietZonesControl));
            this.gbxQuietZones = new System.Windows.Forms.GroupBox();
            this.ctxtBottom = new BarcodeConfigurator.CBaseValueboxControl();
            this.ctxtTop = new BarcodeConfigurator.CBaseValueboxControl();
            this.ctxtQuietZoneWidth = new BarcodeConfigurator.CBaseValueboxControl();
            this.gbxQuietZones.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxQuietZones
            // 
            this.gbxQuietZones.Controls.Add(this.ctxtBottom);
            this.gbxQuietZones.Controls.Add(this.ctxtTop);
            this.gbxQuietZones.Controls.Add(this.ctxtQuietZoneWidth);
            resources.ApplyResources(this.gbxQuietZones, "gbxQuietZones");
            this.gbxQuietZones.Name = "gbxQuietZones";
            this.gbxQuietZones.TabStop = false;
            // 
            // ctxtBottom
            // 
            resources.ApplyResources(this.ctxtBottom, "ctxtBottom");
            this.ctxtBottom.DpiToUse = 96F;
            this.ctxtBottom.InputMeasureUnits = System.Drawing.GraphicsUnit.Millimeter;
            this.ctxtBottom.Name = "ctxtBottom";
            this.ctxtBottom.OutMeasureUnits = System.Drawing.GraphicsUnit.Inch;
            this.ctxtBottom.ResultValue = 0F;
            this.ctxtBottom.Value = 0F;
            this.ctxtBottom.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // ctxtTop
            // 
            resources.ApplyResources(this.ctxtTop, "ctxtTop");
            this.ctxtTop.DpiToUse = 96F;
            this.ctxtTop.InputMeasureUnits = System.Drawing.GraphicsUnit.Millimeter;
            this.ctxtTop.Name = "ctxtTop";
            this.ctxtTop.OutMeasureUnits = System.Drawing.GraphicsUnit.Inch;
            this.ctxtTop.ResultValue = 0F;
            this.ctxtTop.Value = 0F;
            this.ctxtTop.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // ctxtQuietZoneWidth
            // 
            resources.ApplyResources(this.ctxtQuietZoneWidth, "ctxtQuietZoneWidth");
            this.ctxtQuietZoneWidth.DpiToUse = 96F;
            this.ctxtQuietZoneWidth.InputMeasureUnits = System.Drawing.GraphicsUnit.Millimeter;
            this.ctxtQuietZoneWidth.Name = "ctxtQuietZoneWidth";
            this.ctxtQuietZoneWidth.OutMeasureUnits = System.Drawing.GraphicsUnit.Inch;
            this.ctxtQuietZoneWidth.ResultValue = 5.8899F;
            this.ctxtQuietZoneWidth.Value = 5.8899F;
            this.ctxtQuietZoneWidth.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // CQuietZonesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbxQuietZones);
            this.Name = "CQuietZonesControl";
            this.gbxQuietZones.ResumeLayout(false);
            this.gbxQuietZones.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbxQuietZones;
        private CBaseValueboxControl ctxtQuietZoneWidth;
        private CBaseValueboxControl ctxtBottom;
        private CBaseValueboxControl ctxtTop;
    }
}
