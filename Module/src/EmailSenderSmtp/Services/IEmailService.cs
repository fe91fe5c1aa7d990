/*
 * Contract for storing an Email record describing one send.
 */
using Module.EmailSenderSmtp.Models;
using System.Threading.Tasks;

namespace Module.EmailSenderSmtp.Services
{
    public interface IEmailService
    {
        Task SaveEmailStatus(Email email);
    }
}
