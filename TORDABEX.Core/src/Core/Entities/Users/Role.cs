/*
 * Defines the role entities: Role, plus two link entities that join roles to users (UserRole) and
 * to functionalities (FunctionalityAccessRole). Each link keeps both the navigation object and its
 * foreign key Id. DataContract with IsReference=true lets the cyclic Role and link graph serialize
 * as shared references. Each property is also tagged with Visible and ReadOnly flags.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using TORDABEX.Core.Configuration.Attributes;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Entities.Users
{
    [System.Serializable]
    [DataContract(IsReference = true)]
    [JsonObject]
    public class UserRole : IEntity
    {
        [DataMember]
        [JsonProperty]
        [Visible(false)]
        [ReadOnly(true)]
        public int Id { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public Role Role { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public int RoleId { get; set; }

        /// <summary>
        /// Left out of DataContract serialization, while JsonProperty still lets Json.NET write it;
        /// UserId is serialized either way.
        /// </summary>
        [IgnoreDataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public User User { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public int UserId { get; set; }
    }

    [System.Serializable]
    [DataContract(IsReference = true)]
    [JsonObject]
    public class Role : IEntity
    {
        /// <summary>
        /// Starts both collections empty, so a new Role never exposes null lists.
        /// </summary>
        public Role()
        {
            this.FunctionalityAccessRoles = new List<FunctionalityAccessRole>();
            this.UserRoles = new List<UserRole>();
        }

        /// <summary>
        /// Unlike the link entities' Ids, this Id is marked visible.
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public int Id { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string Name { get; set; }

        /// <summary>
        /// Editable, as is Name, unlike the key and link properties.
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string ADGroup { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public List<FunctionalityAccessRole> FunctionalityAccessRoles { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public List<UserRole> UserRoles { get; set; }

        /// <summary>
        /// Hidden and read-only, so this property is kept out of view and cannot be edited.
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(false)]
        [ReadOnly(true)]
        public int GeneralConfigurationId { get; set; }
    }

    [System.Serializable]
    [DataContract(IsReference = true)]
    [JsonObject]
    public class FunctionalityAccessRole : IEntity
    {
        [DataMember]
        [JsonProperty]
        [Visible(false)]
        [ReadOnly(true)]
        public int Id { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public Role Role { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public int RoleId { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public FunctionalityAccess FunctionalityAccess { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public int FunctionalityAccessId { get; set; }
    }
}
