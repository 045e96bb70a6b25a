/*
 * Dialog for editing a web service URL and a polling interval in seconds. The URL and
 * PollingInterval properties seed both the backing fields and the controls, and the change
 * handlers keep those fields in sync with user edits. OK treats a blank URL as removal, otherwise
 * probes the trimmed URL through ModuleMain.GetWebServiceStatus, reports the outcome and closes
 * with DialogResult.OK in every case.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace JalnoNixServiceConfig {
    [DesignerGenerated]
    public partial class WebServiceUrl : Form {
        private string _url = string.Empty;
        private int _polling = 5;

        public WebServiceUrl() {
            InitializeComponent();
        }

        public object URL {
            get { return _url; }
            set {
                _url = Conversions.ToString(value);
                serviceUrl.Text = _url;
            }
        }

        public object PollingInterval {
            get { return _polling; }
            set {
                _polling = Conversions.ToInteger(value);
                // The control accepts only 1 to 604800, so a value outside that range throws
                // ArgumentOutOfRangeException. Setting it also fires ValueChanged, which writes
                // the same number back to _polling.
                servicePollingInterval.Value = _polling;
            }
        }

        private void cmdOk_Click(object sender, EventArgs e) {
            bool removing = false;

            if (serviceUrl.Text.Trim().Length == 0) { removing = true; }

            if (!removing && !ModuleMain.GetWebServiceStatus(serviceUrl.Text.Trim())) {
                // URL returns _url, which serviceUrl_TextChanged has already set to the trimmed
                // text.
                MessageBox.Show("Web service at " + URL + " is unavailable", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (removing) {
                MessageBox.Show("Web service removed", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else { MessageBox.Show("Web service installed", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information); }

            this.DialogResult = DialogResult.OK;
            _url = serviceUrl.Text.Trim();
            this.Close();
        }

        private void cmdCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void servicePollingInterval_ValueChanged(object sender, EventArgs e) {
            _polling = (int)Math.Round(servicePollingInterval.Value);
        }

        private void serviceUrl_TextChanged(object sender, EventArgs e) {
            _url = serviceUrl.Text.Trim();
        }

        private void WebServiceUrl_Load(object sender, EventArgs e) {
            // The path is built from the working directory, and the designer's icon stays when no
            // file is found there.
            string icon = Path.Combine(Environment.CurrentDirectory, "logo.ico");
            if (File.Exists(icon)) { this.Icon = new Icon(icon); }
        }
    }
}
