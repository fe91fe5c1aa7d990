/*
 * Describes an email to send over SMTP, with sender, recipients, server, port and credentials,
 * plus a date and an error message field.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Module.EmailSenderSmtp.Models
{
    public class Email
    {
        /// <summary>
        /// The Identity option asks the database to generate the Guid when the row is inserted.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Guid Id { get; set; }
        public string SenderEmail { get; set; } 
        public string ReceiverToEmail { get; set; }
        public string? ReceiverBCcEmail { get; set; }
        public string? ErrorMessage { get; set; }
        public string? Body { get; set; }
        public string? Password { get; set; }
        public int Port { get; set; }
        public string? Server { get; set; }
        public string? Subject { get; set; }
        public DateTime DateTime { get; set; }
    }

}
