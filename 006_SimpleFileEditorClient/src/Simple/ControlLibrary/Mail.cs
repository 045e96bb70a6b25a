// Part of the product's control library (Simple.ControlLibrary): e-mail sent over SMTP and fetched
// over IMAP, handing on to MailKit. A server named "host:port" is reached on that port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using Simple.FileFunctions;

namespace Simple.ControlLibrary
{
    /// <summary>
    /// Properties are read only inside SendEmail, so set them before calling it.
    /// </summary>
    public class SmtpClient
    {
        public string User { get; set; }
        /// <summary>
        /// Either "host" or "host:port"; a plain host uses port 25, and port 465 switches to TLS
        /// from the start.
        /// </summary>
        public string smtpHost { get; set; }
        public string Pwd { get; set; }
        public EML.EmailAuthenticationType AuthType { get; set; }
        /// <summary>
        /// Used only when AuthType is OAuth; if it is left null, OAuth falls back to the user and
        /// password.
        /// </summary>
        public OAuth.EmailTokenProvider TokenProvider { get; set; }

        /// <summary>Sends one message with the files attached; addresses are separated by ";" or ",".</summary>
        public void SendEmail(string from, string to, string cc, string bcc, string subject, string body, bool html, string[] files)
        {
            var message = new MimeMessage();
            // The sender isn't split like the recipient lists; Parse throws on unreadable text
            // before any connection is made.
            message.From.Add(MailboxAddress.Parse(from));
            AddAll(message.To, to);
            AddAll(message.Cc, cc);
            AddAll(message.Bcc, bcc);
            message.Subject = subject ?? string.Empty;
            var builder = new BodyBuilder();
            if (html) { builder.HtmlBody = body; } else { builder.TextBody = body; }
            // A null list means no attachments, and blank entries are skipped; each named file is
            // read here, so a missing one throws before connecting.
            foreach (var file in files ?? new string[0])
            {
                if (!string.IsNullOrEmpty(file)) { builder.Attachments.Add(file); }
            }
            message.Body = builder.ToMessageBody();

            // Fully qualified because this class's own name hides MailKit's.
            using (var client = new MailKit.Net.Smtp.SmtpClient())
            {
                int port;
                var host = MailServer.Split(smtpHost, 25, out port);
                // For example "host:587" gives port 587, with STARTTLS when the server offers it.
                client.Connect(host, port, port == 465 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
                // Sign-in must follow Connect; the using block disposes the client even when Send
                // throws.
                MailServer.Authenticate(client, AuthType, User, Pwd, TokenProvider);
                client.Send(message);
                client.Disconnect(true);
            }
        }

        private static void AddAll(InternetAddressList list, string addresses)
        {
            if (string.IsNullOrWhiteSpace(addresses)) { return; }
            // Every ';' and ',' ends an address, so "a;b, c" adds three; empty pieces, such as the
            // one after a trailing ';', are skipped.
            foreach (var address in addresses.Split(';', ','))
            {
                if (!string.IsNullOrWhiteSpace(address)) { list.Add(MailboxAddress.Parse(address.Trim())); }
            }
        }
    }

    public class IMAPClient
    {
        private readonly string _server;
        private readonly string _user;
        private readonly string _password;
        /// <summary>
        /// Called with the saved .html path and the .pdf path to write; when it is null the HTML
        /// file is kept and no PDF is made.
        /// </summary>
        private readonly Action<string, string> _htmlToPdf;

        public IMAPClient(string server, string user, string password, Action<string, string> htmlToPdf)
        {
            _server = server;
            _user = user;
            _password = password;
            _htmlToPdf = htmlToPdf;
        }

        public EML.EmailAuthenticationType AuthType { get; set; }
        public OAuth.EmailTokenProvider TokenProvider { get; set; }

        /// <summary>
        /// Saves the folder's messages (only unread ones when asked, only those since the given
        /// time when one is given, at most maxFiles when above 0) beside destFile, each under the
        /// next free number: the body as text (with From/To/Date/Subject first when asked), the HTML
        /// body as a PDF, the attachments under their own names. Saved messages are marked read,
        /// or deleted when asked.
        /// </summary>
        public void DownloadMessages(string destFile, bool unread, bool body, bool attachments, bool delete, bool headers, bool html, int maxFiles, string folder, string since)
        {
            using (var client = new ImapClient())
            {
                int port;
                var host = MailServer.Split(_server, 143, out port);
                // A plain server name takes port 143; 993 opens with TLS, and other ports use
                // STARTTLS when offered.
                client.Connect(host, port, port == 993 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable);
                MailServer.Authenticate(client, AuthType, _user, _password, TokenProvider);
                // No folder, or "INBOX" in any case, maps to the inbox; GetFolder throws for a
                // folder that doesn't exist.
                var mailbox = string.IsNullOrWhiteSpace(folder) || folder.Trim().Equals("INBOX", StringComparison.OrdinalIgnoreCase) ? client.Inbox : client.GetFolder(folder.Trim());
                mailbox.Open(FolderAccess.ReadWrite);

                SearchQuery query = unread ? SearchQuery.NotSeen : SearchQuery.All;
                DateTime after;
                // A since value that doesn't parse in the current culture is ignored; only its
                // date part is used and the time of day is dropped.
                if (!string.IsNullOrWhiteSpace(since) && DateTime.TryParse(since, out after)) { query = query.And(SearchQuery.DeliveredAfter(after.Date)); }
                var uids = mailbox.Search(query);
                var saved = new List<UniqueId>();
                foreach (var uid in uids)
                {
                    // A maxFiles of 0 or less means no limit; with 5 and 12 matches, the first 5
                    // in search order are saved.
                    if (maxFiles > 0 && saved.Count >= maxFiles) { break; }
                    SaveMessage(mailbox.GetMessage(uid), destFile, body, attachments, headers, html);
                    // A uid is added only after its files are written; if SaveMessage throws,
                    // nothing is flagged, though earlier files stay on disk.
                    saved.Add(uid);
                }
                if (saved.Count > 0)
                {
                    // One call flags the whole batch; the last argument tells the server not to
                    // report the new flags back.
                    mailbox.AddFlags(saved, delete ? MessageFlags.Deleted | MessageFlags.Seen : MessageFlags.Seen, true);
                    // Without a uid list, Expunge removes every message in the folder that is
                    // flagged deleted.
                    if (delete) { mailbox.Expunge(); }
                }
                client.Disconnect(true);
            }
        }

        private void SaveMessage(MimeMessage message, string destFile, bool body, bool attachments, bool headers, bool html)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(destFile));
            Folders.CreateAnyFolder(folder);
            var stem = Path.GetFileNameWithoutExtension(destFile);
            var number = 1;
            // Takes the first number that no file starts with, e.g. mail_0003 when mail_0001.txt
            // and mail_0002.pdf exist; all of this message's files share that number.
            while (Directory.GetFiles(folder, stem + "_" + number.ToString("0000") + "*").Length > 0) { number++; }
            var name = Path.Combine(folder, stem + "_" + number.ToString("0000"));

            if (body)
            {
                var text = new StringBuilder();
                if (headers)
                {
                    text.AppendLine("From: " + message.From).AppendLine("To: " + message.To).AppendLine("Date: " + message.Date.ToString("yyyy-MM-dd HH:mm:ss zzz"))
                        .AppendLine("Subject: " + message.Subject).AppendLine();
                }
                text.Append(message.TextBody ?? string.Empty);
                File.WriteAllText(name + ".txt", text.ToString(), new UTF8Encoding(false));
            }
            if (html && !string.IsNullOrEmpty(message.HtmlBody))
            {
                File.WriteAllText(name + ".html", message.HtmlBody, new UTF8Encoding(false));
                // A failed conversion is logged, not thrown, so the message still counts as saved
                // and is flagged.
                try { _htmlToPdf?.Invoke(name + ".html", name + ".pdf"); }
                catch (Exception ex) { Diag.Error("Could not convert the HTML body of '" + message.Subject + "' to PDF: " + ex.Message); }
            }
            if (attachments)
            {
                foreach (var part in message.Attachments.OfType<MimePart>())
                {
                    // Drops any folder part of the name the message carries; two attachments with
                    // the same name write the same file, and the second replaces the first.
                    var fileName = string.IsNullOrEmpty(part.FileName) ? "attachment" : Path.GetFileName(part.FileName);
                    using (var stream = File.Create(name + "_" + fileName)) { part.Content.DecodeTo(stream); }
                }
            }
        }
    }

    internal static class MailServer
    {
        /// <summary>"host:port" as host and port; a plain host takes the default port.</summary>
        public static string Split(string server, int defaultPort, out int port)
        {
            port = defaultPort;
            var text = (server ?? string.Empty).Trim();
            var colon = text.LastIndexOf(':');
            if (colon > 0 && int.TryParse(text.Substring(colon + 1), out port)) { return text.Substring(0, colon); }
            // TryParse sets port to 0 when the text after the last colon isn't a number, as in
            // "host:abc", so the default is restored and the whole text becomes the host.
            port = defaultPort;
            return text;
        }

        /// <summary>Signs in with the OAuth token or the password; a server that offers no sign-in is used as it is.</summary>
        public static void Authenticate(MailService client, EML.EmailAuthenticationType type, string user, string password, OAuth.EmailTokenProvider tokens)
        {
            // OAuth needs both the type and a provider; without a provider the code goes on to the
            // password path.
            if (type == EML.EmailAuthenticationType.OAuth && tokens != null)
            {
                client.Authenticate(new SaslMechanismOAuth2(user, tokens.TokenBlob));
                return;
            }
            if (string.IsNullOrEmpty(user)) { return; }
            var smtp = client as MailKit.Net.Smtp.SmtpClient;
            // Only SMTP checks that the server offers AUTH; IMAP with a user always signs in, and
            // no user at all means no sign-in.
            if (smtp != null && (smtp.Capabilities & MailKit.Net.Smtp.SmtpCapabilities.Authentication) == 0) { return; }
            client.Authenticate(user, password ?? string.Empty);
        }
    }
}
