/*
 * Defines the user entity that is persisted, sent through data-contract and JSON serialization,
 * and exposed as an IIdentity. The Visible and ReadOnly attributes mark each property for display
 * and editing. Passwords flow one way: a caller sets the transient Password_Plain, then calls
 * Encrypt, which stores a Base64 SHA-256 hash in Password. Only that hash is mapped and
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Newtonsoft.Json;
using TORDABEX.Core.Configuration.Attributes;

namespace TORDABEX.Core.Entities.Users
{
    /// <summary>
    /// IsReference makes the data-contract serializer write a shared instance once and refer back
    /// to it, rather than copying it at each occurrence.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    [JsonObject]    
    public class User : IEntity, IIdentity
    {
        /// <summary>
        /// Backing field for Password; after Encrypt it holds the Base64 hash, not the typed
        /// password.
        /// </summary>
        private string _password;

        /// <summary>
        /// Primary Key
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(false)]
        [ReadOnly(true)]
        public int Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        [Required]
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string Name { get; set; }

        /// <summary>
        /// First last name
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string LastName_First { get; set; }
        
        /// <summary>
        /// Second last name
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string LastName_Second { get; set; }                
        
        /// <summary>
        /// Indica si está asociado a un dominio AD
        /// N -> Es de TORDABEX
        /// NB -> UserName en el domino
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string ADUser { get; set; }
                
        /// <summary>
        /// User name
        /// When is AD, UserName must be dmmmm.apellido
        /// </summary>
        [Required]
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string UserName { get; set; }

        /// <summary>
        /// see https://stackoverflow.com/questions/202011/encrypt-and-decrypt-a-string
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Excluded from mapping and JSON, and it has no DataMember, so the plain text stays only
        /// in memory on this instance.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        [Visible(false)]
        [ReadOnly(true)]
        public string Password_Plain { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public List<UserRole> UserRoles { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(false)]
        [ReadOnly(true)]
        public int GeneralConfigurationId { get; set; }

        /// <summary>
        /// IIdentity members that are not mapped, so they are set at runtime and not loaded from
        /// storage.
        /// </summary>
        [NotMapped]
        public string AuthenticationType { get; set; }

        [NotMapped]
        public bool IsAuthenticated { get; set; }

        public User()
        {
            // Starts empty, so a newly built user never has a null role list unless one is
            // assigned later.
            UserRoles = new List<UserRole>();
        }

        /// <summary>
        /// Hashing is deterministic: UTF-8 bytes give a 32-byte digest, which becomes 44 Base64
        /// characters. Equal inputs always yield equal strings, so hashes can be compared directly.
        /// A null argument makes GetBytes throw.
        /// </summary>
        public static string EncryptOneWay(string plainPassword)
        {
            using (HashAlgorithm algorithm = SHA256.Create())
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainPassword);
                byte[] hashBytes = algorithm.ComputeHash(plainBytes);
                algorithm.Clear();
                return Convert.ToBase64String(hashBytes);
            }
        }

        public void Encrypt()
        {
            // A null plain password is hashed as an empty string, so this call never throws on
            // null.
            Password = EncryptOneWay(Password_Plain ?? "");
        }

    }
}
