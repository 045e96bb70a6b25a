namespace BarcodeConfigurator
{
    partial class CBaseValueboxControl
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
            this.lblCaption = new System.Windows.Forms.Label();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.lblMeasureUnits = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Location = new System.Drawing.Point(0, 3);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(35, 13);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "label1";
            this.lblCaption.Resize += new System.EventHandler(this.lblCaption_Resize);
            // 
            // txtValue
            // 
            this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValue.Location = new System.Drawing.Point(2, 18);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(156, 20);
            this.txtValue.TabIndex = 1;
            this.txtValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtValue.Leave += new System.EventHandler(this.txtValue_Leave);
            this.txtValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtValue_KeyPress);
            this.txtValue.TextChanged += new System.EventHandler(this.txtValue_TextChanged);
            // 
            // lblMeasureUnits
            // 
            this.lblMeasureUnits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMeasureUnits.AutoSize = true;
            this.lblMeasureUnits.Location = new System.Drawing.Point(161, 23);
            this.lblMeasureUnits.Name = "lblMeasureUnits";
            this.lblMeasureUnits.Size = new System.Drawing.Size(35, 13);
            this.lblMeasureUnits.TabIndex = 2;
            this.lblMeasureUnits.Text = "label2";
            this.lblMeasureUnits.Resize += new System.EventHandler(this.lblMeasureUnits_Resize);
            // 
            // CBaseValueboxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.lblMeasureUnits);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.lblCaption);
            this.Name = "CBaseValueboxControl";
            this.Size = new System.Drawing.Size(200, 42);
            this.Resize += new System.EventHandler(this.CBaseTextboxControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Variables

        private System.Windows.Forms.Label lblMeasureUnits;

        private System.Windows.Forms.TextBox txtValue;

        private System.Windows.Forms.Label lblCaption;

        #endregion
    }
}
