/*
 * One selectable choice of an ElegibleAction, with a Caption (the text ProtocolResult prints), a
 * Value and free-form Tags.
 */
using System;
using System.Runtime.Serialization;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class ElegibleOption
    {
        public ElegibleOption() { }
        /// <summary>
        /// The single-argument form uses the name as both caption and value.
        /// </summary>
        public ElegibleOption(string name) { Caption = name; Value = name; }
        public ElegibleOption(string name, string value) {Caption = name; Value = value; }
        public ElegibleOption(string name, string value, string tags) { Caption = name; Value = value;this.Tags = tags; }

        [DataMember]
        public string Caption;
        [DataMember]
        public string Value;
        [DataMember]
        public string Tags;
    }
}
