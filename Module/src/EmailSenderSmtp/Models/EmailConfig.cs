/*
 * SMTP server, port and login that EmailSender loads from app settings.
 */
namespace Module.EmailSenderSmtp.Models
{
    public class EmailConfig
    {
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPassword { get; set; }
    }
}
