/*
 * Shows a dialog with a message, Yes and No buttons and a check box to show the warning again,
 * which starts checked. The designer gives the buttons DialogResult Yes and No, so ShowDialog
 * returns the choice, and ShowAgain exposes the check box afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator
{
    public partial class frmDisableableYesNoBox : Form
    {
        public frmDisableableYesNoBox()
        {
            InitializeComponent();
            // Prefers logocs.ico, then Logo.ico, from the application folder; if neither exists,
            // the designer's embedded icon stays.
            if (System.IO.File.Exists(Application.StartupPath + "\\logocs.ico"))
            { this.Icon = new Icon(Application.StartupPath + "\\logocs.ico"); }
            else
                if (System.IO.File.Exists(Application.StartupPath + "\\Logo.ico"))
                { this.Icon = new Icon(Application.StartupPath + "\\Logo.ico"); }
        }

        public frmDisableableYesNoBox(string MessageText, string WindowText)
        {
            InitializeComponent();
            this.Text = WindowText;
            lblMessage.Text = MessageText;
            if (System.IO.File.Exists(Application.StartupPath + "\\logocs.ico"))
            { this.Icon = new Icon(Application.StartupPath + "\\logocs.ico"); }
            else
                if (System.IO.File.Exists(Application.StartupPath + "\\Logo.ico"))
                { this.Icon = new Icon(Application.StartupPath + "\\Logo.ico"); }
        }
        #region Public Properties
        /// <summary>
        /// Property to return the value of the Show Again being checked.
        /// </summary>
        /// <remarks>
        /// This property is used for getting the value of the Show Again being checked.
        /// </remarks>
        public bool ShowAgain
        {
            get
            {
                return cbShowAgain.Checked;
            }
        }
        #endregion

        private void btnYes_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmDisableableYesNoBox_Load(object sender, EventArgs e)
        {
            // The auto-sized label takes the message's size, and the extra 30 and 100 pixels leave
            // room for margins, the title bar and the button row. Example: a 300×13 label makes
            // the form 330 wide and 113 high.
            this.Width = lblMessage.Width + 30;
            this.Height = lblMessage.Height + 100;
        }
    }
}
