/*
 * Sends a plain-text email, with an optional file attached, over SMTP through MailKit. The
 * constructor reads the connection settings from app settings once. SendEmail and SendEmailAsync
 * build the same MimeMessage: the recipient falls back to the store address when none is given,
 * and any configured BCC addresses are added. Each then connects with the mode GetSocketOptions
 * picks, logs in only for the Gmail host, sends and disconnects. SendEmail reports the result as a
 * string, while SendEmailAsync only logs failures. SaveEmailSentStatus maps a send onto an Email
 * record for IEmailService.
 */
using log4net;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Module.Core.Services;
using Module.EmailSenderSmtp.Models;
using System;
using System.Configuration;
using System.Reflection;
using System.Threading.Tasks;

namespace Module.EmailSenderSmtp.Services
{
    public class EmailSender : IEmailSender
    {
        /// <summary>
        /// Used only by SaveEmailSentStatus.
        /// </summary>
        private readonly IEmailService _emailService;
        /// <summary>
        /// Filled once by the constructor; the senders and GetSocketOptions only read it.
        /// </summary>
        private readonly EmailConfig _emailConfig = new EmailConfig();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// The program creates it with no mail service (new EmailSender()).
        /// </summary>
        public EmailSender(IEmailService emailService = null)
        {
            _emailConfig.SmtpServer = ConfigurationManager.AppSettings["SmtpServer"];
            _emailConfig.SmtpUsername = ConfigurationManager.AppSettings["SmtpUsername"];
            _emailConfig.SmtpPassword = ConfigurationManager.AppSettings["SmtpPassword"];
            // Convert.ToInt32 gives 0 for a missing Port key and throws FormatException for
            // non-numeric text, so a bad value fails construction.
            _emailConfig.SmtpPort = Convert.ToInt32(ConfigurationManager.AppSettings["Port"]);
            _emailService = emailService;
        }

        /// <summary>
        /// Returns "Success" after a send, or the send exception's message if Send throws. It
        /// returns the blank-recipient text when no address is available. For any other exception
        /// it returns that exception's message, and only this last kind is logged.
        /// </summary>
        public string SendEmail(string toEmail, string subject, string body, string filePath)
        {
            string emailStatus = null;
            try
            {
                if (System.String.IsNullOrEmpty(toEmail))
                {
                    toEmail = Common.CommonInfo.StoreEmail;
                }
                // Reached with an empty value only when the store address is also empty.
                if (System.String.IsNullOrEmpty(toEmail))
                {
                    emailStatus = "ToEmail/StoreEmail can't be blank";
                    return emailStatus;
                }
                string bccEmail = ConfigurationManager.AppSettings["BccEmail"];
                MimeMessage msg = new MimeMessage();
                // The SMTP username serves as both the From display name and address.
                msg.From.Add(new MailboxAddress(_emailConfig.SmtpUsername, _emailConfig.SmtpUsername));
                msg.To.Add(new MailboxAddress("to", toEmail));
                if (!string.IsNullOrEmpty(bccEmail))
                {
                    foreach (string s in bccEmail.Split(',')) { msg.Bcc.Add(new MailboxAddress("bcc", s)); }
                }
                msg.Subject = subject;
                var builder = new BodyBuilder();
                // The attachment file is read here, so a missing file throws into the outer catch
                // before any connection is opened.
                if (!string.IsNullOrEmpty(filePath)) { builder.Attachments.Add(filePath); }
                builder.TextBody = body;
                msg.Body = builder.ToMessageBody();
                using (var emailClient = new SmtpClient())
                {
                    // The third parameter selects how the connection is secured: servers we
                    // authenticate against must use TLS, others use STARTTLS when offered.
                    emailClient.Connect(_emailConfig.SmtpServer, _emailConfig.SmtpPort, GetSocketOptions());
                    // Removing XOAUTH2 keeps MailKit from choosing OAuth when it logs in with the
                    // plain password.
                    emailClient.AuthenticationMechanisms.Remove("XOAUTH2");
                    // Only the exact host "smtp.gmail.com" gets a login; any other server receives
                    // the message without one.
                    if (_emailConfig.SmtpServer == "smtp.gmail.com")
                    {
                        emailClient.Authenticate(_emailConfig.SmtpUsername, _emailConfig.SmtpPassword);
                    }
                    // A send failure becomes the returned status without logging, and Disconnect
                    // still runs afterwards.
                    try
                    {
                        emailClient.Send(msg);
                        emailStatus = "Success";
                    }
                    catch (Exception ex2)
                    {
                        emailStatus = ex2.Message;
                    }
                    // Passing true sends QUIT before the connection closes.
                    emailClient.Disconnect(true);
                }
                return emailStatus;
            }
            catch (Exception ex)
            {
                // Catches errors from building the message, reading the attachment, connecting and
                // logging in.
                emailStatus = ex.Message;
                log.Error("EmailSender-EmailSender-- " + emailStatus, ex);
                return emailStatus;
            }
        }

        /// <summary>
        /// Follows the same steps as SendEmail, but has no blank-recipient check and returns no
        /// status. Every failure is only logged, so the returned Task completes normally either
        /// way.
        /// </summary>
        public async Task SendEmailAsync(string toEmail, string subject, string body, string filePath)
        {
            try
            {
                if (System.String.IsNullOrEmpty(toEmail))
                {
                    toEmail = Common.CommonInfo.StoreEmail;
                }
                string bccEmail = ConfigurationManager.AppSettings["BccEmail"];
                MimeMessage msg = new MimeMessage();
                msg.From.Add(new MailboxAddress(_emailConfig.SmtpUsername, _emailConfig.SmtpUsername));
                msg.To.Add(new MailboxAddress("to", toEmail));
                if (!string.IsNullOrEmpty(bccEmail))
                {
                    foreach (string s in bccEmail.Split(',')) { msg.Bcc.Add(new MailboxAddress("bcc", s)); }
                }
                msg.Subject = subject;
                var builder = new BodyBuilder();
                if (!string.IsNullOrEmpty(filePath)) { builder.Attachments.Add(filePath); }
                builder.TextBody = body;
                msg.Body = builder.ToMessageBody();
                using (var emailClient = new SmtpClient())
                {
                    await emailClient.ConnectAsync(_emailConfig.SmtpServer, _emailConfig.SmtpPort, GetSocketOptions());
                    emailClient.AuthenticationMechanisms.Remove("XOAUTH2");
                    if (_emailConfig.SmtpServer == "smtp.gmail.com")
                    {
                        await emailClient.AuthenticateAsync(_emailConfig.SmtpUsername, _emailConfig.SmtpPassword);
                    }

                    // Send failures are caught and logged here, not rethrown.
                    try
                    {
                        await emailClient.SendAsync(msg);
                    }
                    catch (Exception ex2)
                    {
                        log.Error("EmailSender-SendEmailAsync-- " + ex2.Message, ex2);
                    }
                    await emailClient.DisconnectAsync(true);
                }
            }
            catch (Exception ex)
            {
                // Catches errors outside the send itself, such as an empty recipient address or a
                // failed connection or login.
                log.Error("EmailSender-EmailSender", ex);
            }
        }
        
        /// <summary>
        /// For example, smtp.gmail.com on port 465 gets SslOnConnect (TLS from the first byte) and
        /// on 587 gets StartTls, which fails if the server won't upgrade. Any other host gets
        /// StartTlsWhenAvailable, which continues unencrypted when STARTTLS isn't offered.
        /// </summary>
        private SecureSocketOptions GetSocketOptions()
        {
            if (_emailConfig.SmtpServer == "smtp.gmail.com")
            {
                return _emailConfig.SmtpPort == 465 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTls;
            }
            return SecureSocketOptions.StartTlsWhenAvailable;
        }

        /// <summary>
        /// Copies the configured server, port, username and password, together with the given
        /// recipients, text and status, into an Email stamped with the current time. It then awaits
        /// _emailService to store that record.
        /// </summary>
        private async Task SaveEmailSentStatus(string toEmail, string bccEmail, string subject, string body, string emailStatus)
        {
            Models.Email email = new EmailSenderSmtp.Models.Email
            {
                SenderEmail = _emailConfig.SmtpUsername,
                ReceiverToEmail = toEmail,
                ReceiverBCcEmail = bccEmail,
                ErrorMessage = emailStatus,
                DateTime = DateTime.Now,
                Body = body,
                Password = _emailConfig.SmtpPassword,
                Port = _emailConfig.SmtpPort,
                Server = _emailConfig.SmtpServer,
                Subject = subject
            };
            await _emailService.SaveEmailStatus(email);
        }
    }
}
