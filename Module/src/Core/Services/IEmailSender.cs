/*
 * Contract for sending one email, optionally with an attached file, returning a status string.
 */
namespace Module.Core.Services
{
    public interface IEmailSender
    {
        string SendEmail(string toEmail, string subject, string body, string filePath);
    }
}
