/*
 * Contact entity with a name, two surname parts, a telephone number and observations, tied to a
 * general configuration by id. Visible and ReadOnly annotate every property: Id and
 * GeneralConfigurationId are hidden and read-only, and the rest are visible and editable.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TORDABEX.Core.Entities.Users;
using TORDABEX.Core.Configuration.Attributes;

namespace TORDABEX.Core.Entities.Users
{
    [Serializable]
    [DataContract]
    public class Contact : IEntity
    {
        [DataMember]
        [Visible(false)]
        [ReadOnly(true)]
        public int Id { get; set; }


        [DataMember]
        [Required]
        [Visible(true)]
        [ReadOnly(false)]
        public string Name { get; set; }

        [DataMember]
        [Visible(true)]
        [ReadOnly(false)]
        public string LastName_First { get; set; }

        [DataMember]
        [Visible(true)]
        [ReadOnly(false)]
        public string LastName_Second { get; set; }


        [DataMember]
        [Required]
        [Visible(true)]
        [ReadOnly(false)]
        public string TelephoneNumber { get; set; }


        [DataMember]
        [Visible(true)]
        [ReadOnly(false)]
        public string Observations { get; set; }

        /// <summary>
        /// Required on a non-nullable int always passes DataAnnotations validation, because zero
        /// counts as a value.
        /// </summary>
        [DataMember]
        [Required]
        [Visible(false)]
        [ReadOnly(true)]
        public int GeneralConfigurationId { get; set; }
    }
}
