/*
 * Loads the service's mail settings from the registry once, when the object is built, and exposes
 * them as read-only properties. Subject and Body are left for the caller to set before calling
 * Send. Send builds a message and an SMTP client from those properties and hands the message over
 * only when Enabled reads true. Any exception is reported as a false return rather than thrown.
 * The password is kept as stored and is base64-decoded each time it is read.
 */
using Microsoft.Win32;
using Simple.FileFunctions;
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using static Simple.FileFunctions.Strings;

namespace JalnoNixService
{
    public class ServiceEmail : IDisposable
    {
        
        RegistryKey MyEmailKey;
        RegistryKey _RegKey;

        string _RegServer = string.Empty;
        string _RegPort = string.Empty;
        string _RegUseSSL = string.Empty; 
        string _RegUserName = string.Empty;
        string _RegPassword = string.Empty;
        string _RegFrom = string.Empty;
        string _RegTo = string.Empty;
        string _RegSubject = string.Empty;
        string _RegEnabled = string.Empty;
        string _RegBody = string.Empty;
        bool disposedValue;

        public ServiceEmail()
        {
            // The key is opened for writing. If it is absent, every setting stays empty and mail
            // is switched off in the else branch.
            MyEmailKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Email", true);

            if ((MyEmailKey != null))
            {
                // Enabled and UseSSL keep the raw registry text, so only the exact string "True"
                // turns them on; "true" or "1" reads as off.
                _RegEnabled = CStr(MyEmailKey.GetValue("Enabled", "False"));
                _RegFrom = CStr(MyEmailKey.GetValue("From", ""));
                _RegPassword = CStr(MyEmailKey.GetValue("Password", ""));
                _RegPort = CStr(MyEmailKey.GetValue("Port", ""));
                _RegServer = CStr(MyEmailKey.GetValue("Server", ""));
                _RegSubject = CStr(MyEmailKey.GetValue("Subject", ""));
                _RegTo = CStr(MyEmailKey.GetValue("To", ""));
                _RegUserName = CStr(MyEmailKey.GetValue("UserName", ""));
                // Body is not read from the registry, so it stays empty until a caller sets it.
                _RegUseSSL = CStr(MyEmailKey.GetValue("UseSSL", ""));
            }
            else
            {
                _RegEnabled = "False";
            }
        }

        public string Server
        {
            get
            {
                return _RegServer;
            }
        }

        public string Port
        {
            get
            {
                return _RegPort;
            }
        }

        public bool UseSSL
        {
            get
            {
                if (_RegUseSSL == "True")
                    return true;
                else
                    return false;
            }
        }

        public string UserName
        {
            get
            {
                return _RegUserName;
            }
        }

        public string Password
        {
            get
            {
                // Decoding runs on every read, so a stored value that is not valid base64 throws
                // FormatException here, not in the constructor.
                return base64Decode(_RegPassword);
            }
        }

        public string From
        {
            get
            {
                return _RegFrom;
            }
        }

        public string SendTo
        {
            get
            {
                return _RegTo;
            }
        }

        public string Subject
        {
            get
            {
                return _RegSubject;
            }
            set
            {
                _RegSubject = value;
            }
        }

        public bool Enabled
        {
            get
            {
                if (_RegEnabled == "True")
                    return true;
                else
                    return false;
            }
        }

        public string Body
        {
            get
            {
                return _RegBody;
            }
            set
            {
                _RegBody = value;
            }
        }

        public bool Send()
        {
            try
            {
                MailMessage mail = new MailMessage();

                mail.From = new MailAddress(From);
                mail.To.Add(SendTo);
                mail.Subject = Subject;
                mail.Body = Body;

                // From here on, any failure, such as a malformed address or the password decode
                // below, is caught and turned into a false return.
                SmtpClient smtpClient = new SmtpClient(Server, CInt(Port, 0));
                smtpClient.EnableSsl = UseSSL;
                
                // The non-short-circuit | evaluates Password even when UserName is non-empty, so a
                // bad stored password fails the send either way. Credentials are attached when
                // either the user name or the password is non-empty.
                if (UserName.Length>0 | Password.Length>0)
                {
                    smtpClient.Credentials = new NetworkCredential(UserName, Password);
                }

                if (Enabled==true)
                {
                    smtpClient.Send(mail);
                }

                // This line is also reached when Enabled is off and nothing was sent, so true
                // means no exception occurred, not that a message left.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private string base64Decode(string Password)
        {
            Encoding encoder = new UTF8Encoding();
            Decoder utf8Decode = encoder.GetDecoder();

            // The stored text is base64 of UTF-8 bytes. An empty value gives no bytes and
            // therefore an empty password.
            byte[] todecode_byte = Convert.FromBase64String(Password);
            int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
            char[] decoded_char = new char[charCount];
            utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
            string result = new String(decoded_char);
            return result;
        }

        
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
            }

            disposedValue = true;
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);            
            GC.SuppressFinalize(this);
        }
    }
}
