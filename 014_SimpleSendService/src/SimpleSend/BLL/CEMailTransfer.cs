// The product's e-mail transfers (missing from the repository): the files go as attachments through
// an SMTP server to the addresses of the item's destination (separated by ',' or ';').
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Xml.Serialization;
using SimpleSend.Utils.Network;

namespace SimpleSend.BLL
{
    /// <summary>One mail with all the files attached.</summary>
    public class CEMailTransfer : CTransferBase
    {
        public string SmtpHost { get; set; } = "127.0.0.1";
        public int SmtpPort { get; set; } = 25;
        public string From { get; set; } = string.Empty;
        public string Subject { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;

        [XmlIgnore]
        public override string TransferLogName { get { return string.Format("E-mail {0} (smtp://{1}:{2})", Name, SmtpHost, SmtpPort); } }

        protected override void Send(List<string> files, string sDestination, ReportProgressDelegate progress)
        {
            if (files.Count > 0) Mail(files, sDestination);
        }

        /// <summary>Sends one message; raises uploaded for each file and for the addresses, or one error.</summary>
        protected void Mail(List<string> files, string sTo)
        {
            string sAddresses = (sTo ?? string.Empty).Replace(';', ',');
            try
            {
                using (MailMessage message = new MailMessage())
                using (SmtpClient client = new SmtpClient(SmtpHost, SmtpPort))
                {
                    message.From = new MailAddress(From);
                    message.To.Add(sAddresses);
                    message.Subject = Subject;
                    message.Body = Body;
                    foreach (string sFile in files)
                        message.Attachments.Add(new Attachment(sFile));
                    client.Send(message);
                }
            }
            catch (Exception ex)
            {
                OnError(string.Join("|", files), sAddresses, ex);
                return;
            }
            foreach (string sFile in files) OnUploaded(sFile);
            OnUploaded(sAddresses);
        }
    }

    /// <summary>One mail for each file.</summary>
    public class CAutomailer : CEMailTransfer
    {
        [XmlIgnore]
        public override string TransferLogName { get { return string.Format("Automailer {0} (smtp://{1}:{2})", Name, SmtpHost, SmtpPort); } }

        protected override void Send(List<string> files, string sDestination, ReportProgressDelegate progress)
        {
            for (int i = 0; i < files.Count; i++)
            {
                progress(100 * i / files.Count, new CUploadState(files[i], i, files.Count));
                Mail(new List<string> { files[i] }, sDestination);
            }
        }
    }
}
