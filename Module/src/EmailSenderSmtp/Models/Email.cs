/*
 * Data record for one send attempt, with sender, recipients, message text, SMTP settings, password
 * and outcome text, as filled by EmailSender for storage.
 */
using System;

namespace Module.EmailSenderSmtp.Models
{
	public partial class Email
	{
		public int SenderId { get; set; }
		public string SenderEmail { get; set; }
		public string ReceiverToEmail { get; set; }
		public string ReceiverBCcEmail { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public string Server { get; set; }
		public string ErrorMessage { get; set; }
		public string Password { get; set; }
		public int Port { get; set; }
		/// <summary>
		/// EmailSender sets this from DateTime.Now, which is local time.
		/// </summary>
		public DateTime DateTime { get; set; }
	}
}
