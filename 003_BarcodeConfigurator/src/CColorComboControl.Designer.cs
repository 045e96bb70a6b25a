namespace BarcodeConfigurator
{
    partial class CColorComboControl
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
            this.pnlPanel = new System.Windows.Forms.Panel();
            this.btnColorButton = new System.Windows.Forms.Button();
            this.m_ColorDialog = new System.Windows.Forms.ColorDialog();
            this.cboColorsCombo = new BarcodeConfigurator.CColorCombo();
            this.SuspendLayout();
            // 
            // pnlPanel
            // 
            this.pnlPanel.BackColor = System.Drawing.Color.White;
            this.pnlPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlPanel.Location = new System.Drawing.Point(0, 1);
            this.pnlPanel.Name = "pnlPanel";
            this.pnlPanel.Size = new System.Drawing.Size(22, 22);
            this.pnlPanel.TabIndex = 0;
            this.pnlPanel.DoubleClick += new System.EventHandler(this.pnlPanel_DoubleClick);
            // 
            // btnColorButton
            // 
            this.btnColorButton.Image = global::BarcodeConfigurator.Properties.Resources.CustomColor;
            this.btnColorButton.Location = new System.Drawing.Point(132, -1);
            this.btnColorButton.Name = "btnColorButton";
            this.btnColorButton.Size = new System.Drawing.Size(32, 24);
            this.btnColorButton.TabIndex = 2;
            this.btnColorButton.UseVisualStyleBackColor = true;
            this.btnColorButton.Click += new System.EventHandler(this.btnColorButton_Click);
            // 
            // m_ColorDialog
            // 
            this.m_ColorDialog.AnyColor = true;
            this.m_ColorDialog.FullOpen = true;
            // 
            // cboColorsCombo
            // 
            this.cboColorsCombo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cboColorsCombo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboColorsCombo.DisplayMember = "Name";
            this.cboColorsCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cboColorsCombo.FormattingEnabled = true;
            this.cboColorsCombo.Location = new System.Drawing.Point(28, 1);
            this.cboColorsCombo.Name = "cboColorsCombo";
            this.cboColorsCombo.SelectedColor = System.Drawing.Color.Empty;
            this.cboColorsCombo.Size = new System.Drawing.Size(98, 21);
            this.cboColorsCombo.TabIndex = 1;
            this.cboColorsCombo.ValueMember = "Color";
            // 
            // CColorComboControl
            // 
            this.Controls.Add(this.cboColorsCombo);
            this.Controls.Add(this.btnColorButton);
            this.Controls.Add(this.pnlPanel);
            this.Name = "CColorComboControl";
            this.Size = new System.Drawing.Size(167, 23);
            this.ResumeLayout(false);

        }

        #endregion

        #region Variables

        private System.Windows.Forms.Panel pnlPanel;

        private CColorCombo cboColorsCombo;

        private System.Windows.Forms.Button btnColorButton;

        private System.Windows.Forms.ColorDialog m_ColorDialog;

        #endregion
    }
}
