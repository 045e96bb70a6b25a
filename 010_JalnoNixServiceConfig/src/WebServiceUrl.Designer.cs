using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNixServiceConfig {
    public partial class WebServiceUrl {
        private IContainer components;
        internal Button cmdOk;
        internal Button cmdCancel;
        internal Label labelURL;
        internal TextBox serviceUrl;
        internal Label labelPolling;
        internal NumericUpDown servicePollingInterval;

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing) {
            try {
                if (disposing && components != null) {
                    components.Dispose();
                }
            }
            finally {
                base.Dispose(disposing);
            }
        }

        [DebuggerStepThrough]
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WebServiceUrl));
            this.cmdOk = new Button();
            this.cmdCancel = new Button();
            this.labelURL = new Label();
            this.serviceUrl = new TextBox();
            this.labelPolling = new Label();
            this.servicePollingInterval = new NumericUpDown();
            ((ISupportInitialize)this.servicePollingInterval).BeginInit();
            this.SuspendLayout();
            //
            // cmdOk
            //
            this.cmdOk.Anchor = AnchorStyles.Right;
            this.cmdOk.Location = new Point(240, 62);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new Size(75, 23);
            this.cmdOk.TabIndex = 0;
            this.cmdOk.Text = "&OK";
            this.cmdOk.UseVisualStyleBackColor = true;
            this.cmdOk.Click += new EventHandler(this.cmdOk_Click);
            //
            // cmdCancel
            //
            this.cmdCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdCancel.Location = new Point(321, 62);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            //
            // labelURL
            //
            this.labelURL.AutoSize = true;
            this.labelURL.Location = new Point(12, 9);
            this.labelURL.Name = "labelURL";
            this.labelURL.Size = new Size(29, 13);
            this.labelURL.TabIndex = 2;
            this.labelURL.Text = "URL";
            //
            // serviceUrl
            //
            this.serviceUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.serviceUrl.Location = new Point(12, 25);
            this.serviceUrl.Name = "serviceUrl";
            this.serviceUrl.Size = new Size(383, 20);
            this.serviceUrl.TabIndex = 3;
            this.serviceUrl.TextChanged += new EventHandler(this.serviceUrl_TextChanged);
            //
            // labelPolling
            //
            this.labelPolling.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelPolling.AutoSize = true;
            this.labelPolling.Location = new Point(92, 67);
            this.labelPolling.Name = "labelPolling";
            this.labelPolling.Size = new Size(129, 13);
            this.labelPolling.TabIndex = 4;
            this.labelPolling.Text = "Polling interval in seconds";
            //
            // servicePollingInterval
            //
            this.servicePollingInterval.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.servicePollingInterval.Location = new Point(12, 65);
            this.servicePollingInterval.Maximum = new decimal(new int[] { 604800, 0, 0, 0 });
            this.servicePollingInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.servicePollingInterval.Name = "servicePollingInterval";
            this.servicePollingInterval.Size = new Size(74, 20);
            this.servicePollingInterval.TabIndex = 5;
            this.servicePollingInterval.TextAlign = HorizontalAlignment.Right;
            this.servicePollingInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.servicePollingInterval.ValueChanged += new EventHandler(this.servicePollingInterval_ValueChanged);
            //
            // WebServiceUrl
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(407, 97);
            this.Controls.Add(this.servicePollingInterval);
            this.Controls.Add(this.labelPolling);
            this.Controls.Add(this.serviceUrl);
            this.Controls.Add(this.labelURL);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MaximumSize = new Size(1000, 135);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(415, 135);
            this.Name = "WebServiceUrl";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Web Service";
            ((ISupportInitialize)this.servicePollingInterval).EndInit();
            this.Load += new EventHandler(this.WebServiceUrl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
