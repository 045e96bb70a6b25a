namespace BarcodeConfigurator
{
    public partial class CFontPropertiesControl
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
            this.lblFontName = new System.Windows.Forms.Label();
            this.cboFontsList = new System.Windows.Forms.ComboBox();
            this.lblSize = new System.Windows.Forms.Label();
            this.cboFontsSizesList = new System.Windows.Forms.ComboBox();
            this.gbxStyle = new System.Windows.Forms.GroupBox();
            this.chkAntiAlias = new System.Windows.Forms.CheckBox();
            this.chkUnderline = new System.Windows.Forms.CheckBox();
            this.chkStrikeout = new System.Windows.Forms.CheckBox();
            this.chkItalic = new System.Windows.Forms.CheckBox();
            this.chkBold = new System.Windows.Forms.CheckBox();
            this.lblFontColor = new System.Windows.Forms.Label();
            this.ccboColorComboControl = new CColorComboControl();
            this.gbxStyle.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblFontName
            // 
            this.lblFontName.AutoSize = true;
            this.lblFontName.Location = new System.Drawing.Point(14, 12);
            this.lblFontName.Name = "lblFontName";
            this.lblFontName.Size = new System.Drawing.Size(62, 13);
            this.lblFontName.TabIndex = 0;
            this.lblFontName.Text = "Font Name:";
            // 
            // cboFontsList
            // 
            this.cboFontsList.DropDownHeight = 120;
            this.cboFontsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.cboFontsList.FormattingEnabled = true;
            this.cboFontsList.IntegralHeight = false;
            this.cboFontsList.Location = new System.Drawing.Point(17, 28);
            this.cboFontsList.Name = "cboFontsList";
            this.cboFontsList.Size = new System.Drawing.Size(217, 125);
            this.cboFontsList.TabIndex = 0;
            this.cboFontsList.SelectedIndexChanged += new System.EventHandler(this.cboFontsList_SelectedIndexChanged);
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(237, 12);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(30, 13);
            this.lblSize.TabIndex = 2;
            this.lblSize.Text = "Size:";
            // 
            // cboFontsSizesList
            // 
            this.cboFontsSizesList.DropDownHeight = 150;
            this.cboFontsSizesList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.cboFontsSizesList.FormattingEnabled = true;
            this.cboFontsSizesList.IntegralHeight = false;
            this.cboFontsSizesList.Location = new System.Drawing.Point(240, 28);
            this.cboFontsSizesList.Name = "cboFontsSizesList";
            this.cboFontsSizesList.Size = new System.Drawing.Size(67, 125);
            this.cboFontsSizesList.TabIndex = 2;
            this.cboFontsSizesList.SelectedIndexChanged += new System.EventHandler(this.cboFontsSizesList_SelectedIndexChanged);
            // 
            // gbxStyle
            // 
            this.gbxStyle.Controls.Add(this.chkAntiAlias);
            this.gbxStyle.Controls.Add(this.chkUnderline);
            this.gbxStyle.Controls.Add(this.chkStrikeout);
            this.gbxStyle.Controls.Add(this.chkItalic);
            this.gbxStyle.Controls.Add(this.chkBold);
            this.gbxStyle.Location = new System.Drawing.Point(313, 13);
            this.gbxStyle.Name = "gbxStyle";
            this.gbxStyle.Size = new System.Drawing.Size(234, 89);
            this.gbxStyle.TabIndex = 4;
            this.gbxStyle.TabStop = false;
            this.gbxStyle.Text = "Style";
            // 
            // chkAntiAlias
            // 
            this.chkAntiAlias.AutoSize = true;
            this.chkAntiAlias.Location = new System.Drawing.Point(8, 66);
            this.chkAntiAlias.Name = "chkAntiAlias";
            this.chkAntiAlias.Size = new System.Drawing.Size(101, 17);
            this.chkAntiAlias.TabIndex = 8;
            this.chkAntiAlias.Text = "Antialiased Text";
            this.chkAntiAlias.UseVisualStyleBackColor = true;
            this.chkAntiAlias.CheckedChanged += new System.EventHandler(this.chkAntiAlias_CheckedChanged);
            // 
            // chkUnderline
            // 
            this.chkUnderline.AutoSize = true;
            this.chkUnderline.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkUnderline.Location = new System.Drawing.Point(124, 43);
            this.chkUnderline.Name = "chkUnderline";
            this.chkUnderline.Size = new System.Drawing.Size(71, 17);
            this.chkUnderline.TabIndex = 10;
            this.chkUnderline.Text = "Underline";
            this.chkUnderline.UseVisualStyleBackColor = true;
            this.chkUnderline.CheckedChanged += new System.EventHandler(this.chkUnderline_CheckedChanged);
            // 
            // chkStrikeout
            // 
            this.chkStrikeout.AutoSize = true;
            this.chkStrikeout.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Strikeout, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkStrikeout.Location = new System.Drawing.Point(8, 43);
            this.chkStrikeout.Name = "chkStrikeout";
            this.chkStrikeout.Size = new System.Drawing.Size(69, 17);
            this.chkStrikeout.TabIndex = 6;
            this.chkStrikeout.Text = "Strikeout";
            this.chkStrikeout.UseVisualStyleBackColor = true;
            this.chkStrikeout.CheckedChanged += new System.EventHandler(this.chkStrikeout_CheckedChanged);
            // 
            // chkItalic
            // 
            this.chkItalic.AutoSize = true;
            this.chkItalic.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkItalic.Location = new System.Drawing.Point(124, 20);
            this.chkItalic.Name = "chkItalic";
            this.chkItalic.Size = new System.Drawing.Size(49, 17);
            this.chkItalic.TabIndex = 8;
            this.chkItalic.Text = "Italic";
            this.chkItalic.UseVisualStyleBackColor = true;
            this.chkItalic.CheckedChanged += new System.EventHandler(this.chkItalic_CheckedChanged);
            // 
            // chkBold
            // 
            this.chkBold.AutoSize = true;
            this.chkBold.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkBold.Location = new System.Drawing.Point(8, 20);
            this.chkBold.Name = "chkBold";
            this.chkBold.Size = new System.Drawing.Size(50, 17);
            this.chkBold.TabIndex = 4;
            this.chkBold.Text = "Bold";
            this.chkBold.UseVisualStyleBackColor = true;
            this.chkBold.CheckedChanged += new System.EventHandler(this.chkBold_CheckedChanged);
            // 
            // lblFontColor
            // 
            this.lblFontColor.AutoSize = true;
            this.lblFontColor.Location = new System.Drawing.Point(310, 114);
            this.lblFontColor.Name = "lblFontColor";
            this.lblFontColor.Size = new System.Drawing.Size(58, 13);
            this.lblFontColor.TabIndex = 5;
            this.lblFontColor.Text = "Font Color:";
            // 
            // ccboColorComboControl
            // 
            this.ccboColorComboControl.BackColor = System.Drawing.Color.Transparent;
            this.ccboColorComboControl.Color = System.Drawing.Color.Empty;
            this.ccboColorComboControl.Location = new System.Drawing.Point(313, 130);
            this.ccboColorComboControl.Name = "ccboColorComboControl";
            this.ccboColorComboControl.Size = new System.Drawing.Size(234, 23);
            this.ccboColorComboControl.TabIndex = 12;
            this.ccboColorComboControl.ColorChanged += new System.EventHandler(this.ccboColorComboControl_ColorChanged);
            this.ccboColorComboControl.TextChanged += new System.EventHandler(this.ccboColorComboControl_TextChanged);
            // 
            // CFontPropertiesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblFontColor);
            this.Controls.Add(this.ccboColorComboControl);
            this.Controls.Add(this.gbxStyle);
            this.Controls.Add(this.cboFontsSizesList);
            this.Controls.Add(this.lblSize);
            this.Controls.Add(this.cboFontsList);
            this.Controls.Add(this.lblFontName);
            this.Name = "CFontPropertiesControl";
            this.Size = new System.Drawing.Size(566, 166);
            this.gbxStyle.ResumeLayout(false);
            this.gbxStyle.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox chkUnderline;
        private System.Windows.Forms.CheckBox chkBold;
        private System.Windows.Forms.ComboBox cboFontsSizesList;
        private System.Windows.Forms.GroupBox gbxStyle;
        private System.Windows.Forms.ComboBox cboFontsList;
        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label lblFontColor;
        private System.Windows.Forms.CheckBox chkStrikeout;
        private CColorComboControl ccboColorComboControl;
        private System.Windows.Forms.CheckBox chkAntiAlias;
        private System.Windows.Forms.CheckBox chkItalic;
        private System.Windows.Forms.Label lblFontName;
    }
}
