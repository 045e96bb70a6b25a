namespace BarcodeConfigurator
{
    partial class CBearerBar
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CBearerBar));
            this.gbxBearerBar = new System.Windows.Forms.GroupBox();
            this.ctxtBearerBarWidth = new BarcodeConfigurator.CBaseValueboxControl();
            this.gbxBearerBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxBearerBar
            // 
            resources.ApplyResources(this.gbxBearerBar, "gbxBearerBar");
            this.gbxBearerBar.Controls.Add(this.ctxtBearerBarWidth);
            this.gbxBearerBar.Name = "gbxBearerBar";
            this.gbxBearerBar.TabStop = false;
            // 
            // ctxtBearerBarWidth
            // 
            resources.ApplyResources(this.ctxtBearerBarWidth, "ctxtBearerBarWidth");
            this.ctxtBearerBarWidth.DpiToUse = 96F;
            this.ctxtBearerBarWidth.InputMeasureUnits = System.Drawing.GraphicsUnit.Millimeter;
            this.ctxtBearerBarWidth.Name = "ctxtBearerBarWidth";
            this.ctxtBearerBarWidth.OutMeasureUnits = System.Drawing.GraphicsUnit.Inch;
            this.ctxtBearerBarWidth.ResultValue = ((object)(0F));
            this.ctxtBearerBarWidth.Value = 0F;
            this.ctxtBearerBarWidth.ValueChanged += new System.EventHandler(this.ctxtBearerBarsWidth_ValueChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbxBearerBar);
            this.Name = "CBearerBar";
            this.gbxBearerBar.ResumeLayout(false);
            this.gbxBearerBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Control Variables

        private CBaseValueboxControl ctxtBearerBarWidth;

        private CBaseComboControl<Neodynamic.WinControls.BarcodeProfessional.BearerBarStyle> cbotBearerBarStyle;

        private System.Windows.Forms.GroupBox gbxBearerBar;

        #endregion
    }
}
