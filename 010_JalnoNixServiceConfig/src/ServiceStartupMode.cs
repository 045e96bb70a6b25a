/*
 * A fixed modal dialog for choosing automatic or manual service start, with rbAutomatic checked at
 * first. Enter clicks OK and Esc clicks Cancel, and each closes the form with its DialogResult.
 * The radio buttons are internal, so code in the same assembly can read them.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNixServiceConfig {
    /// <summary>
    /// Asked before the service is installed: does it start with the computer (automatic) or only
    /// when started here (manual). OK or Cancel closes it.
    /// </summary>
    public class ServiceStartupMode : Form {
        private IContainer components;
        internal RadioButton rbAutomatic;
        internal RadioButton rbManual;
        internal Button cmdOk;
        internal Button cmdCancel;

        public ServiceStartupMode() {
            InitializeComponent();
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing) {
            // The try/finally makes the base form dispose even if disposing the components
            // container throws.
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
            this.rbAutomatic = new RadioButton();
            this.rbManual = new RadioButton();
            this.cmdOk = new Button();
            this.cmdCancel = new Button();
            this.SuspendLayout();
            //
            // rbAutomatic
            //
            this.rbAutomatic.AutoSize = true;
            this.rbAutomatic.Checked = true;
            this.rbAutomatic.Location = new Point(16, 14);
            this.rbAutomatic.Name = "rbAutomatic";
            this.rbAutomatic.TabIndex = 0;
            this.rbAutomatic.TabStop = true;
            this.rbAutomatic.Text = "&Automatic - the service starts with the computer";
            //
            // rbManual
            //
            this.rbManual.AutoSize = true;
            this.rbManual.Location = new Point(16, 38);
            this.rbManual.Name = "rbManual";
            this.rbManual.TabIndex = 1;
            this.rbManual.Text = "&Manual - the service starts when it is started here";
            //
            // cmdOk
            //
            this.cmdOk.DialogResult = DialogResult.OK;
            this.cmdOk.Location = new Point(200, 72);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new Size(75, 23);
            this.cmdOk.TabIndex = 2;
            this.cmdOk.Text = "&OK";
            this.cmdOk.UseVisualStyleBackColor = true;
            //
            // cmdCancel
            //
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new Point(281, 72);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 23);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            //
            // ServiceStartupMode
            //
            this.AcceptButton = this.cmdOk;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(368, 107);
            this.Controls.Add(this.rbAutomatic);
            this.Controls.Add(this.rbManual);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServiceStartupMode";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Service Startup Mode";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
