/*
 * Maps a row of the Users table holding a user's name, password, role and client link, with a
 * nullable Guid key that the caller assigns.
 */
using CommonLib;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("Users")]
    public class UserEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public Guid? Id { get; set; }

        public UserEntity() { }

        /// <summary>
        /// Sets only the name and password; Id, Role and ClientId keep their defaults of null, the
        /// enum's zero value and null.
        /// </summary>
        public UserEntity(string user, string pw)
        {
            this.Username = user;
            this.Password = pw;
        }

        [MaxLength(100)]
        public String? Username { get; set; }

        [MaxLength(100)]
        public String? Password { get; set; }
        public RoleEnum Role { get; set; }

        public Guid? ClientId { get; set; }
    }
}
