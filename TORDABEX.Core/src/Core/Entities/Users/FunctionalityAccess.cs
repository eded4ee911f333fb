/*
 * Configuration entity for a functionality access entry with a code, a description and role links,
 * arranged in a tree through a parent reference, a parent id and a child list. JSON and XML leave
 * out the parent and child object references and keep only ParentFunctionalityAccessId, while the
 * DataContract with IsReference keeps shared and cyclic references.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TORDABEX.Core.Entities.Users;
using Newtonsoft.Json;
using TORDABEX.Core.Configuration.Attributes;
using System.ComponentModel;
using TORDABEX.Utils;
using System.Xml.Serialization;

namespace TORDABEX.Core.Entities.Users
{
    [Serializable]
    [DataContract(IsReference = true)]
    [JsonObject]
    public class FunctionalityAccess : IConfigurationEntity
    {
        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(true)]
        public int Id { get; set; }


        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string Code { get; set; }


        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public string Description { get; set; }


        [DataMember]
        [JsonProperty]
        [Visible(true)]
        [ReadOnly(false)]
        public List<FunctionalityAccessRole> FunctionalityAccessRoles { get; set; }

        [DataMember]
        [XmlIgnore]
        [JsonIgnore]
        [Visible(false)]
        [ReadOnly(true)]
        public FunctionalityAccess ParentFunctionalityAccess { get; set; }

        /// <summary>
        /// JSON carries the parent link only through this id, so it must match
        /// ParentFunctionalityAccess when both are set.
        /// </summary>
        [DataMember]
        [JsonProperty]
        [Visible(false)]
        [ReadOnly(true)]
        public int? ParentFunctionalityAccessId { get; set; }

        [DataMember]
        [XmlIgnore]
        [JsonIgnore]
        [Visible(false)]
        [ReadOnly(true)]
        public List<FunctionalityAccess> ChildrenFunctionalityAccesses { get; set; }

        [DataMember]
        [JsonProperty]
        [Visible(false)]
        [ReadOnly(true)]
        public int GeneralConfigurationId { get; set; }


        /// <summary>
        /// Only the child list is created here; FunctionalityAccessRoles and
        /// ParentFunctionalityAccess start out null.
        /// </summary>
        public FunctionalityAccess()
        {
            ChildrenFunctionalityAccesses = new List<FunctionalityAccess>();

        }

    }
}
