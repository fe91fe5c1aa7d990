/*
 * Sends a backup file through EmailSender to a local netDumbster SMTP receiver and checks what
 * arrived: the recipient, the blind copy, the subject, and the attachment's name and bytes. The
 * app settings are rewritten first so the sender reaches the receiver's port, and the temporary
 * backup file is removed whatever the outcome.
 */
using System.Configuration;
using System.Net;
using MimeKit;
using Module.EmailSenderSmtp.Services;
using netDumbster.smtp;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>Mailing the backup file, as the program does with new EmailSender().</summary>
    public class MailTests
    {
        [Fact]
        public void Sends_the_backup_with_its_attachment_and_the_bcc_copy()
        {
            // WithRandomPort lets the receiver pick a free port, which is why the Port setting can
            // only be written after the receiver is built.
            using var server = netDumbster.smtp.Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
            // The settings name the server; only the port changes to the receiver's free one.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings["Port"].Value = server.Configuration.Port.ToString();
            config.Save();
            // Without this refresh, ConfigurationManager.AppSettings keeps serving the values it
            // cached before the save.
            ConfigurationManager.RefreshSection("appSettings");
            string backup = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            File.WriteAllText(backup, "database backup");
            try
            {
                string status = new EmailSender().SendEmail("owner@localhost", "Aldavel Backup", "Here is attached backup file.", backup);

                Assert.Equal("Success", status);
                SmtpMessage received = Assert.Single(server.ReceivedEmail);
                Assert.Equal("owner@localhost", Assert.Single(received.ToAddresses).ToString());
                // The blind copy address is not among the call's arguments, so it has to come from
                // the sender's own settings.
                Assert.Equal("backup@localhost", Assert.Single(received.BccAddresses).ToString());
                // The raw message text is parsed with MimeKit so that the subject and the
                // attachment can be read as separate parts.
                var message = MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(received.Data)));
                Assert.Equal("Aldavel Backup", message.Subject);
                MimePart attachment = Assert.IsType<MimePart>(Assert.Single(message.Attachments));
                Assert.Equal(Path.GetFileName(backup), attachment.FileName);
                using var content = new MemoryStream();
                // DecodeTo undoes the transfer encoding, so the bytes compared are the file's
                // original text.
                attachment.Content.DecodeTo(content);
                Assert.Equal("database backup", System.Text.Encoding.UTF8.GetString(content.ToArray()));
            }
            finally
            {
                File.Delete(backup);
            }
        }
    }
}
