/*
 * Maps a MessageSent record of a message sent to a recipient. It keeps the text, the recipient's
 * name, party id and number, the send time and the message type.
 */
using Common;
using CommonLib;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("MessageSent")]
    public class SentMessageEntity : Entity
    {
        /// <summary>
        /// The key is set by the application, not generated by the database.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]

        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string Message { get; set; }
        public string ReceipientName { get; set; }
        public string ReceipientPartyId { get; set; }
        public string ReceipientNumber { get; set; }
        public DateTime SentDate { get; set; }
        public CommonLib.MessageType MessageType { get; set; }

        
    }
}
