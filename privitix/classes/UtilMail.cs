using System.Net;
using System.Net.Mail;

namespace privitix.classes
{
    /// <summary>
    /// Versendet E-Mails (Rechnungen) über den SMTP-Server der Einstellungen (SmtpServer, SmtpPort,
    /// SmtpEncrypted, SmtpUser, SmtpPassword). Fehler beim Versand gehen an den Aufrufer.
    /// </summary>
    public class UtilMail
    {
        public enum TargetMailFormat
        {
            Text,
            HTML
        }

        /// <summary>
        /// Sendet eine E-Mail, mit der Datei AttachmentFile als Anhang, wenn ein Pfad angegeben ist.
        /// To, CC und BCC können mehrere Adressen durch Komma getrennt enthalten.
        /// </summary>
        public void SendMail(string From, string To, string CC, string BCC, string Subject, string Body, TargetMailFormat Format, string AttachmentFile)
        {
            using (MailMessage message = CreateMessage(From, To, CC, BCC, Subject, Body, Format))
            {
                if (!string.IsNullOrEmpty(AttachmentFile))
                    message.Attachments.Add(new Attachment(AttachmentFile));
                Send(message);
            }
        }

        /// <summary>
        /// Sendet eine E-Mail mit einem fertigen Anhang (z.B. die Rechnung als PDF); der Anhang wird
        /// mit der Nachricht freigegeben.
        /// </summary>
        public void SendMailWithAttachment(string From, string To, string CC, string BCC, string Subject, string Body, TargetMailFormat Format, Attachment MailAttachment)
        {
            using (MailMessage message = CreateMessage(From, To, CC, BCC, Subject, Body, Format))
            {
                if (MailAttachment != null)
                    message.Attachments.Add(MailAttachment);
                Send(message);
            }
        }

        private MailMessage CreateMessage(string From, string To, string CC, string BCC, string Subject, string Body, TargetMailFormat Format)
        {
            MailMessage message = new MailMessage();
            message.From = new MailAddress(From);
            message.To.Add(To);
            if (!string.IsNullOrEmpty(CC))
                message.CC.Add(CC);
            if (!string.IsNullOrEmpty(BCC))
                message.Bcc.Add(BCC);
            message.Subject = Subject;
            message.Body = Body;
            message.IsBodyHtml = (Format == TargetMailFormat.HTML);
            return message;
        }

        private void Send(MailMessage Message)
        {
            using (SmtpClient client = new SmtpClient(GlobalVars.Setting.SmtpServerName, GlobalVars.Setting.SmtpPort))
            {
                client.EnableSsl = GlobalVars.Setting.SmtpEncrypted;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Credentials = new NetworkCredential(GlobalVars.Setting.SmtpUser, GlobalVars.Setting.SmtpPassword);
                client.Send(Message);
            }
        }
    }
}
