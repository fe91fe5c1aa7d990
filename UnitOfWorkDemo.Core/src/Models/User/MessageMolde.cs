/*
 * Pairs a mobile number with a message string.
 */
namespace UnitOfWorkDemo.Core.Models.User
{
    public class MessageMolde
    {
        public string MobileNumber { get; set; }
        public string Message { get; set; }
    }
}
