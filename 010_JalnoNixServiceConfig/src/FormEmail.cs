/*
 * Lets a user set up e-mail for a service: SMTP server, port, SSL, credentials and the message's
 * From, To and Subject, kept as string values under an Email subkey of the service's key in
 * HKEY_LOCAL_MACHINE. On load the form opens that subkey and, if it exists, fills the controls
 * from it; if it does not, the Enabled box and Remove button are disabled. Add first sends a test
 * message with the entered settings, and only after it succeeds and the user confirms with OK does
 * it write every value and mark mail enabled. The Enabled box rewrites just the Enabled value, and
 * Remove deletes the whole subkey and closes the form.
 */
using System;
using Microsoft.Win32;
using Microsoft.VisualBasic.CompilerServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Net.Mail;

namespace JalnoNixServiceConfig
{
    /// <summary>
    /// RegKey is used only for reading, in FormEmail_Load and EmailKeyRead; every write goes
    /// through Registry.SetValue with the full key path.
    /// </summary>
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class FormEmail : System.Windows.Forms.Form
    {

        // Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The finally makes base.Dispose run even if disposing the component container throws.
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.GroupBox GroupBoxSMTP;

        internal System.Windows.Forms.GroupBox GroupBoxEmail;
        internal System.Windows.Forms.Label LabelServer;
        internal System.Windows.Forms.TextBox TextPassword;
        internal System.Windows.Forms.TextBox TextUserName;
        internal System.Windows.Forms.Label LabelPassword;
        internal System.Windows.Forms.Label LabelUserName;
        internal System.Windows.Forms.TextBox TextServer;
        internal System.Windows.Forms.Button cmdAdd;
        internal System.Windows.Forms.TextBox TextPort;
        internal System.Windows.Forms.CheckBox CheckBoxSSL;
        internal System.Windows.Forms.Label LabelPort;
        internal System.Windows.Forms.TextBox TextSubject;
        internal System.Windows.Forms.TextBox TextFrom;
        internal System.Windows.Forms.TextBox TextTo;
        internal System.Windows.Forms.ToolTip ToolTipEmail;
        internal System.Windows.Forms.Label LabelSubject;
        internal System.Windows.Forms.Label LabelFrom;
        internal System.Windows.Forms.Label LabelTo;
        internal System.Windows.Forms.CheckBox CheckBoxEnable;
        internal System.Windows.Forms.Label LabelMailEnable;
        internal System.Windows.Forms.Button cmdRemoveEmail;

        /// <summary>
        /// Opened writable in FormEmail_Load and left null when the Email subkey does not exist,
        /// which the form treats as no stored settings.
        /// </summary>
        internal RegistryKey RegKey;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(FormEmail));
            GroupBoxSMTP = new GroupBox();
            TextPort = new TextBox();
            CheckBoxSSL = new CheckBox();
            LabelPort = new Label();
            TextPassword = new TextBox();
            TextServer = new TextBox();
            TextUserName = new TextBox();
            LabelServer = new Label();
            LabelPassword = new Label();
            LabelUserName = new Label();
            GroupBoxEmail = new GroupBox();
            LabelSubject = new Label();
            LabelFrom = new Label();
            LabelTo = new Label();
            TextSubject = new TextBox();
            TextFrom = new TextBox();
            TextTo = new TextBox();
            ToolTipEmail = new ToolTip(components);
            CheckBoxEnable = new CheckBox();
            CheckBoxEnable.Click += CheckBoxEnable_CheckedChanged;
            cmdRemoveEmail = new Button();
            cmdRemoveEmail.Click += cmdDeleteEmail_Click;
            LabelMailEnable = new Label();
            cmdAdd = new Button();
            cmdAdd.Click += cmdTest_Click;
            GroupBoxSMTP.SuspendLayout();
            GroupBoxEmail.SuspendLayout();
            SuspendLayout();
            // 
            // GroupBoxSMTP
            // 
            GroupBoxSMTP.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            GroupBoxSMTP.Controls.Add(TextPort);
            GroupBoxSMTP.Controls.Add(CheckBoxSSL);
            GroupBoxSMTP.Controls.Add(LabelPort);
            GroupBoxSMTP.Controls.Add(TextPassword);
            GroupBoxSMTP.Controls.Add(TextServer);
            GroupBoxSMTP.Controls.Add(TextUserName);
            GroupBoxSMTP.Controls.Add(LabelServer);
            GroupBoxSMTP.Controls.Add(LabelPassword);
            GroupBoxSMTP.Controls.Add(LabelUserName);
            GroupBoxSMTP.Location = new System.Drawing.Point(12, 12);
            GroupBoxSMTP.Name = "GroupBoxSMTP";
            GroupBoxSMTP.Size = new System.Drawing.Size(318, 132);
            GroupBoxSMTP.TabIndex = 0;
            GroupBoxSMTP.TabStop = false;
            GroupBoxSMTP.Text = "SMTP";
            // 
            // TextPort
            // 
            TextPort.Location = new System.Drawing.Point(81, 45);
            TextPort.Name = "TextPort";
            TextPort.Size = new System.Drawing.Size(50, 20);
            TextPort.TabIndex = 7;
            TextPort.Text = "25";
            // 
            // CheckBoxSSL
            // 
            CheckBoxSSL.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            CheckBoxSSL.AutoSize = true;
            CheckBoxSSL.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            CheckBoxSSL.Location = new System.Drawing.Point(241, 46);
            CheckBoxSSL.Name = "CheckBoxSSL";
            CheckBoxSSL.Size = new System.Drawing.Size(68, 17);
            CheckBoxSSL.TabIndex = 6;
            CheckBoxSSL.Text = "Use SSL";
            CheckBoxSSL.UseVisualStyleBackColor = true;
            // 
            // LabelPort
            // 
            LabelPort.AutoSize = true;
            LabelPort.Location = new System.Drawing.Point(46, 47);
            LabelPort.Name = "LabelPort";
            LabelPort.Size = new System.Drawing.Size(29, 13);
            LabelPort.TabIndex = 5;
            LabelPort.Text = "Port:";
            // 
            // TextPassword
            // 
            TextPassword.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            TextPassword.Location = new System.Drawing.Point(81, 97);
            TextPassword.Name = "TextPassword";
            TextPassword.Size = new System.Drawing.Size(228, 20);
            TextPassword.TabIndex = 3;
            TextPassword.UseSystemPasswordChar = true;
            // 
            // TextServer
            // 
            TextServer.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            TextServer.Location = new System.Drawing.Point(81, 19);
            TextServer.Name = "TextServer";
            TextServer.Size = new System.Drawing.Size(228, 20);
            TextServer.TabIndex = 1;
            // 
            // TextUserName
            // 
            TextUserName.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            TextUserName.Location = new System.Drawing.Point(81, 71);
            TextUserName.Name = "TextUserName";
            TextUserName.Size = new System.Drawing.Size(228, 20);
            TextUserName.TabIndex = 2;
            // 
            // LabelServer
            // 
            LabelServer.AutoSize = true;
            LabelServer.Location = new System.Drawing.Point(34, 22);
            LabelServer.Name = "LabelServer";
            LabelServer.Size = new System.Drawing.Size(41, 13);
            LabelServer.TabIndex = 0;
            LabelServer.Text = "Server:";
            // 
            // LabelPassword
            // 
            LabelPassword.AutoSize = true;
            LabelPassword.Location = new System.Drawing.Point(19, 100);
            LabelPassword.Name = "LabelPassword";
            LabelPassword.Size = new System.Drawing.Size(56, 13);
            LabelPassword.TabIndex = 1;
            LabelPassword.Text = "Password:";
            // 
            // LabelUserName
            // 
            LabelUserName.AutoSize = true;
            LabelUserName.Location = new System.Drawing.Point(12, 74);
            LabelUserName.Name = "LabelUserName";
            LabelUserName.Size = new System.Drawing.Size(63, 13);
            LabelUserName.TabIndex = 0;
            LabelUserName.Text = "User Name:";
            // 
            // GroupBoxEmail
            // 
            GroupBoxEmail.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            GroupBoxEmail.Controls.Add(LabelSubject);
            GroupBoxEmail.Controls.Add(LabelFrom);
            GroupBoxEmail.Controls.Add(LabelTo);
            GroupBoxEmail.Controls.Add(TextSubject);
            GroupBoxEmail.Controls.Add(TextFrom);
            GroupBoxEmail.Controls.Add(TextTo);
            GroupBoxEmail.Location = new System.Drawing.Point(12, 150);
            GroupBoxEmail.Name = "GroupBoxEmail";
            GroupBoxEmail.Size = new System.Drawing.Size(318, 104);
            GroupBoxEmail.TabIndex = 1;
            GroupBoxEmail.TabStop = false;
            GroupBoxEmail.Text = "Email";
            // 
            // LabelSubject
            // 
            LabelSubject.AutoSize = true;
            LabelSubject.Location = new System.Drawing.Point(29, 76);
            LabelSubject.Name = "LabelSubject";
            LabelSubject.Size = new System.Drawing.Size(46, 13);
            LabelSubject.TabIndex = 7;
            LabelSubject.Text = "Subject:";
            // 
            // LabelFrom
            // 
            LabelFrom.AutoSize = true;
            LabelFrom.Location = new System.Drawing.Point(42, 50);
            LabelFrom.Name = "LabelFrom";
            LabelFrom.Size = new System.Drawing.Size(33, 13);
            LabelFrom.TabIndex = 5;
            LabelFrom.Text = "From:";
            // 
            // LabelTo
            // 
            LabelTo.AutoSize = true;
            LabelTo.Location = new System.Drawing.Point(52, 23);
            LabelTo.Name = "LabelTo";
            LabelTo.Size = new System.Drawing.Size(23, 13);
            LabelTo.TabIndex = 4;
            LabelTo.Text = "To:";
            // 
            // TextSubject
            // 
            TextSubject.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            TextSubject.Location = new System.Drawing.Point(81, 73);
            TextSubject.Name = "TextSubject";
            TextSubject.Size = new System.Drawing.Size(228, 20);
            TextSubject.TabIndex = 3;
            // 
            // TextFrom
            // 
            TextFrom.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            TextFrom.Location = new System.Drawing.Point(81, 47);
            TextFrom.Name = "TextFrom";
            TextFrom.Size = new System.Drawing.Size(228, 20);
            TextFrom.TabIndex = 1;
            // 
            // TextTo
            // 
            TextTo.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            TextTo.Location = new System.Drawing.Point(81, 20);
            TextTo.Name = "TextTo";
            TextTo.Size = new System.Drawing.Size(228, 20);
            TextTo.TabIndex = 0;
            // 
            // CheckBoxEnable
            // 
            CheckBoxEnable.AutoSize = true;
            CheckBoxEnable.Location = new System.Drawing.Point(50, 268);
            CheckBoxEnable.Name = "CheckBoxEnable";
            CheckBoxEnable.Size = new System.Drawing.Size(65, 17);
            CheckBoxEnable.TabIndex = 3;
            CheckBoxEnable.Text = "Enabled";
            CheckBoxEnable.UseVisualStyleBackColor = true;
            // 
            // cmdRemoveEmail
            // 
            cmdRemoveEmail.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            cmdRemoveEmail.Image = My.Resources.Resources.delete;
            cmdRemoveEmail.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            cmdRemoveEmail.Location = new System.Drawing.Point(133, 260);
            cmdRemoveEmail.Name = "cmdRemoveEmail";
            cmdRemoveEmail.Padding = new Padding(5, 0, 0, 0);
            cmdRemoveEmail.Size = new System.Drawing.Size(95, 30);
            cmdRemoveEmail.TabIndex = 5;
            cmdRemoveEmail.Text = "&Remove";
            cmdRemoveEmail.UseVisualStyleBackColor = true;
            // 
            // LabelMailEnable
            // 
            LabelMailEnable.Image = My.Resources.Resources.email_go;
            LabelMailEnable.Location = new System.Drawing.Point(12, 264);
            LabelMailEnable.Name = "LabelMailEnable";
            LabelMailEnable.Size = new System.Drawing.Size(32, 32);
            LabelMailEnable.TabIndex = 4;
            // 
            // cmdAdd
            // 
            cmdAdd.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            cmdAdd.Image = My.Resources.Resources.add;
            cmdAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            cmdAdd.Location = new System.Drawing.Point(234, 260);
            cmdAdd.Name = "cmdAdd";
            cmdAdd.Padding = new Padding(5, 0, 0, 0);
            cmdAdd.Size = new System.Drawing.Size(95, 30);
            cmdAdd.TabIndex = 2;
            cmdAdd.Text = "&Add";
            cmdAdd.UseVisualStyleBackColor = true;
            // 
            // FormEmail
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(342, 313);
            Controls.Add(cmdRemoveEmail);
            Controls.Add(LabelMailEnable);
            Controls.Add(CheckBoxEnable);
            Controls.Add(cmdAdd);
            Controls.Add(GroupBoxEmail);
            Controls.Add(GroupBoxSMTP);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MinimumSize = new System.Drawing.Size(350, 340);
            Name = "FormEmail";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Service Email";
            GroupBoxSMTP.ResumeLayout(false);
            GroupBoxSMTP.PerformLayout();
            GroupBoxEmail.ResumeLayout(false);
            GroupBoxEmail.PerformLayout();
            Load += FormEmail_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Set by EmailKeyUpdate to the exact strings it stores. RegUseSSL gets "True" or "False"
        /// from the Boolean conversion, and RegPassword holds the Base64 form of the password.
        /// </summary>
        internal string RegServer = string.Empty;
        internal string RegPort = string.Empty;
        internal string RegUseSSL = string.Empty;
        internal string RegUserName = string.Empty;
        internal string RegPassword = string.Empty;
        internal string RegFrom = string.Empty;
        internal string RegTo = string.Empty;
        internal string RegSubject = string.Empty;
        internal string RegEnabled = string.Empty;
        public FormEmail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the Add button is clicked. Setting Checked here does not raise Click, so
        /// CheckBoxEnable_CheckedChanged does not run; EmailKeyUpdate has already stored Enabled as
        /// "True".
        /// </summary>
        private void cmdTest_Click(object sender, System.EventArgs e)
        {
            if (CheckEmailSettings())
            {
                if (EmailKeyUpdate())
                {
                    CheckBoxEnable.Enabled = true;
                    CheckBoxEnable.Checked = true;
                    LabelMailEnable.Enabled = true;
                    cmdRemoveEmail.Enabled = true;
                }
                else
                {
                    // Reached only when the test send worked and the user pressed OK, but the
                    // registry write failed.
                    MessageBox.Show("Error Installing Service Email", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void FormEmail_Load(object sender, System.EventArgs e)
        {
            // An icon in the current working directory is loaded first. A Logo.ico in the
            // application directory, checked below, replaces it when present.
            if (System.IO.File.Exists(System.IO.Path.Combine(System.Environment.CurrentDirectory, "logo.ico")))
            {
                Icon = new System.Drawing.Icon(System.IO.Path.Combine(System.Environment.CurrentDirectory, "logo.ico"));
            }

            try
            {
                // OpenSubKey returns null for a missing subkey. Asking for write access can throw,
                // for example without rights to HKEY_LOCAL_MACHINE, and then the form keeps its
                // designer defaults.
                RegKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", true);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error Reading Email Settings", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // Errors while loading this icon are swallowed so that a bad icon file does not
                // stop the settings from loading.
                if (System.IO.File.Exists(My.MyProject.Application.Info.DirectoryPath + @"\Logo.ico"))
                {
                    Icon = new System.Drawing.Icon(My.MyProject.Application.Info.DirectoryPath + @"\Logo.ico");
                }
            }
            catch (System.Exception ex)
            {
            }

            // With no subkey there is nothing to enable or remove until Add writes the settings.
            if (RegKey is null)
            {
                LabelMailEnable.Enabled = false;
                CheckBoxEnable.Enabled = false;
                cmdRemoveEmail.Enabled = false;
            }
            else if (EmailKeyRead())
                cmdRemoveEmail.Enabled = true;
            else
                MessageBox.Show("Error Reading Email Settings", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only when the test message was sent and the user chose OK. Any exception,
        /// from an invalid address, a non-numeric port or the send itself, is shown to the user and
        /// yields false.
        /// </summary>
        private bool CheckEmailSettings()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                MailMessage Message = new MailMessage();
                Message.From = new MailAddress(TextFrom.Text.Trim());
                Message.To.Add(TextTo.Text.Trim());
                Message.Subject = TextSubject.Text.Trim();
                // The body is filled from the subject box as well.
                Message.Body = TextSubject.Text.Trim();

                // Conversions.ToInteger throws on text such as "abc", and the catch below then
                // reports it.
                SmtpClient emailer = new SmtpClient(TextServer.Text, Conversions.ToInteger(TextPort.Text.Trim()));
                emailer.EnableSsl = CheckBoxSSL.Checked;
                // Credentials are attached when either trimmed field is non-empty. With both
                // blank, the client's default credentials are used. The credential itself takes
                // the untrimmed text.
                if (TextUserName.Text.Trim().Length > 0 | TextPassword.Text.Trim().Length > 0)
                {
                    emailer.Credentials = new System.Net.NetworkCredential(TextUserName.Text, TextPassword.Text);
                }

                emailer.Send(Message);
                Cursor = Cursors.Default;

                var result = MessageBox.Show("Test Message Has Been Sent Successfully To: " + TextTo.Text.Trim() + "\r\nPlease Click \"OK\" To Enable Service Email Or \"Cancel\" To Discard Any Changes.", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                // On an OK/Cancel box, a result other than Cancel means OK was chosen.
                if (result != DialogResult.Cancel)
                {
                    return true;
                }

                return false;
            }
            catch (System.Exception ex)
            {
                // The cursor is reset here as well, because an exception skips the reset after
                // Send.
                Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of the text as Base64; for example, "abc" becomes "YWJj". The
        /// array built from Password.Length is replaced by the one GetBytes returns.
        /// </summary>
        private string base64Encode(string Password)
        {
            try
            {
                var encbuff = new byte[Password.Length];
                encbuff = Encoding.UTF8.GetBytes(Password);
                return Convert.ToBase64String(encbuff);
            }
            catch (System.Exception ex)
            {
                // The original message is appended directly after the prefix, with no separator.
                throw new System.Exception("Error in base64Encode" + ex.Message);
            }
        }

        /// <summary>
        /// Reverses base64Encode, so "YWJj" decodes to "abc". Text that is not valid Base64 makes
        /// FromBase64String throw a FormatException, which EmailKeyRead turns into a false result.
        /// </summary>
        private string base64Decode(string Password)
        {
            var encoder = new System.Text.UTF8Encoding();
            Decoder utf8Decode = encoder.GetDecoder();
            byte[] todecode_byte = Convert.FromBase64String(Password);
            var charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
            var decoded_char = new char[charCount];
            utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
            string Result = new string(decoded_char);
            return Result;
        }

        /// <summary>
        /// Copies the trimmed control texts into the Reg fields and writes them as string values.
        /// The subject is stored untrimmed. Returns false on any exception, and values written
        /// before the failure stay in the registry.
        /// </summary>
        private bool EmailKeyUpdate()
        {
            bool EmailKeyUpdateRet = default;
            RegServer = TextServer.Text.Trim();
            RegPort = TextPort.Text.Trim();
            RegUseSSL = Conversions.ToString(CheckBoxSSL.Checked);
            RegUserName = TextUserName.Text.Trim();
            RegPassword = base64Encode(TextPassword.Text.Trim());
            RegFrom = TextFrom.Text.Trim();
            RegTo = TextTo.Text.Trim();
            RegSubject = TextSubject.Text;
            RegEnabled = "True";
            try
            {
                // Creates the subkey, or opens it if it already exists, before the path-based
                // writes below.
                My.MyProject.Computer.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Email");
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Server", RegServer);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Port", RegPort);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "UseSSL", RegUseSSL);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "UserName", RegUserName);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Password", RegPassword);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "From", RegFrom);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "To", RegTo);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Subject", RegSubject);
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Enabled", RegEnabled);
                EmailKeyUpdateRet = true;
            }
            catch (System.Exception ex)
            {
                EmailKeyUpdateRet = false;
            }

            return EmailKeyUpdateRet;
        }

        /// <summary>
        /// Fills the controls from RegKey, which must be non-null. GetValue returns null for a
        /// missing value name, so ToString throws and the method returns false if any of the nine
        /// values is absent. The two check boxes are only ever set to true, so a stored "False"
        /// leaves them at their unchecked designer default.
        /// </summary>
        private bool EmailKeyRead()
        {
            try
            {
                if (RegKey.GetValue("Enabled").ToString() == "True")
                {
                    CheckBoxEnable.Checked = true;
                }

                TextFrom.Text = RegKey.GetValue("From").ToString();
                TextPassword.Text = base64Decode(RegKey.GetValue("Password").ToString());
                TextPort.Text = RegKey.GetValue("Port").ToString();
                TextServer.Text = RegKey.GetValue("Server").ToString();
                TextSubject.Text = RegKey.GetValue("Subject").ToString();
                TextTo.Text = RegKey.GetValue("To").ToString();
                TextUserName.Text = RegKey.GetValue("UserName").ToString();
                if (RegKey.GetValue("UseSSL").ToString() == "True")
                {
                    CheckBoxSSL.Checked = true;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites only the Enabled value. The other stored settings are left as they are.
        /// </summary>
        private bool EmailKeyEnable()
        {
            try
            {
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Enabled", "True");
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites only the Enabled value, to "False", so the stored settings can be enabled again
        /// later without re-entering them.
        /// </summary>
        private bool EmailKeyDisable()
        {
            try
            {
                My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Enabled", "False");
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        private bool EmailKeyDelete()
        {
            try
            {
                // Passing false means a subkey that is already gone counts as success. A subkey
                // that has child subkeys makes DeleteSubKey throw, and the method then returns
                // false.
                My.MyProject.Computer.Registry.LocalMachine.DeleteSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", false);
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Attached to Click, so Checked already shows the new state when this runs. On failure the
        /// box is set back; that change does not raise Click, so the handler does not run again.
        /// </summary>
        private void CheckBoxEnable_CheckedChanged(object sender, System.EventArgs e)
        {
            if (CheckBoxEnable.Checked)
            {
                if (!EmailKeyEnable())
                {
                    MessageBox.Show("Error Enabling Service Email", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CheckBoxEnable.Checked = false;
                }
            }
            else if (!EmailKeyDisable())
            {
                MessageBox.Show("Error Disabling Service Email", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                CheckBoxEnable.Checked = true;
            }
        }

        private void cmdDeleteEmail_Click(object sender, System.EventArgs e)
        {
            // Deletion happens only after the user confirms with OK.
            if (MessageBox.Show(@"Are You Sure To Delete Service Email?", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                if (EmailKeyDelete())
                {
                    // The form closes only after a successful delete, so its controls never show
                    // settings that no longer exist.
                    Close();
                }
                else
                {
                    MessageBox.Show("Error Deleting Service Email", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
