/*
 * Builds a MailMessage from an evaluated task config and sends it synchronously through
 * SmtpClient. The connector configuration supplies the host, port, SSL setting, a fallback sender
 * and the stored credentials. Both the message and the client are disposed after the send.
 */
using System.Net.Mail;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Connector
{
    public class EmailExecutor
    {

        private readonly EMailConnectorConfiguration emailConfiguration;
        public EmailExecutor(EMailConnectorConfiguration configuration)
        {
            emailConfiguration = configuration;
        }

        public Trinket Execute(EmailTaskConfig taskConfig, string userName, string password)
        {
            // An empty task sender falls back to the configured From address; the body is encoded
            // as UTF-8 and sent as HTML when IsHtml is set.
            using (var msg = new MailMessage(string.IsNullOrEmpty(taskConfig.From) ? emailConfiguration.From : taskConfig.From, taskConfig.To, taskConfig.Subject, taskConfig.Body) {IsBodyHtml = taskConfig.IsHtml, BodyEncoding = System.Text.Encoding.UTF8})
            {
                if (taskConfig.AttachmentsData != null)
                {
                    foreach (var attachData in taskConfig.AttachmentsData)
                        msg.Attachments.Add(new Attachment(attachData.Read(), attachData.FileName));
                }
                // Cc and Bcc are added only when non-empty, because MailAddressCollection.Add
                // rejects an empty string.
                if (!string.IsNullOrEmpty(taskConfig.Cc)) msg.CC.Add(taskConfig.Cc);
                if (!string.IsNullOrEmpty(taskConfig.Bcc)) msg.Bcc.Add(taskConfig.Bcc);
                using (var smtp = new SmtpClient(emailConfiguration.Host, emailConfiguration.Port))
                {
                    smtp.EnableSsl = emailConfiguration.EncryptedTransport;
                    if (emailConfiguration.Authentication != null)
                    {
                        smtp.UseDefaultCredentials = false;
                        // Run-time credentials win when they are not blank, and each part falls
                        // back on its own. For example, user "ops" with a blank password uses
                        // "ops" and the stored password.
                        smtp.Credentials = new System.Net.NetworkCredential(string.IsNullOrWhiteSpace(userName) ? emailConfiguration.Authentication.UserName : userName,
                                                                   string.IsNullOrWhiteSpace(password) ? emailConfiguration.Authentication.Password : password);
                    }

                    smtp.Send(msg);
                }
            }
            // A successful send returns a fixed string trinket; failures reach the caller as
            // exceptions from Send.
            return new StringTrinket(":)");
        }
    }
}
