// Plain stand-in for the product's Simple MAPI mail (Simple.FileFunctions.MAPIMail): Windows' mail
// client isn't here. The message it would open is written as an .eml file into the outbox folder
// "Simple Software/MAPI Outbox" of the application data, where a mail client can pick it up.
using System.IO;
using MimeKit;

namespace Simple.FileFunctions
{
    public static class MAPIMail
    {
        public static string OutboxFolder { get { return Folders.GetWritableAppDataPath(Path.Combine("Simple Software", "MAPI Outbox")); } }

        public static void EmailFies(string[] files, string emailAddress, string subject, string body)
        {
            var message = new MimeMessage();
            foreach (var address in (emailAddress ?? string.Empty).Split(';', ','))
            {
                if (!string.IsNullOrWhiteSpace(address)) { message.To.Add(MailboxAddress.Parse(address.Trim())); }
            }
            message.Subject = subject ?? string.Empty;
            var builder = new BodyBuilder { TextBody = body ?? string.Empty };
            foreach (var file in files ?? new string[0]) { if (File.Exists(file)) { builder.Attachments.Add(file); } }
            message.Body = builder.ToMessageBody();
            var eml = Path.Combine(OutboxFolder, System.Guid.NewGuid().ToString("N") + ".eml");
            message.WriteTo(eml);
            Diag.Write("MAPI: message '" + subject + "' to " + emailAddress + " left in " + eml);
        }
    }
}
