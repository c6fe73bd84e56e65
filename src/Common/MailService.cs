using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace Cyrenex.Apps.CamlBuilder.Common
{
    /// <summary>
    /// Mails the registration's verification code through the SMTP settings of App.config
    /// (system.net/mailSettings, which also gives the sender).
    /// </summary>
    public class MailService
    {
        private readonly string email;
        private readonly string name;
        private readonly string code;

        public MailService(string email, string name, string code)
        {
            this.email = email;
            this.name = name;
            this.code = code;
        }

        public void SendVerificationMail()
        {
            var settings = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
            using (var message = new MailMessage())
            using (var client = new SmtpClient())
            {
                // Set again from the settings, for runtimes (Mono) whose client reads only the host.
                client.DeliveryMethod = settings.DeliveryMethod;
                client.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                message.To.Add(this.email);
                message.Subject = "CAML Builder verification code";
                message.Body = string.Format("Hello {0},\n\nyour CAML Builder verification code is {1}.\n", this.name, this.code);
                client.Send(message);
            }
        }
    }
}
