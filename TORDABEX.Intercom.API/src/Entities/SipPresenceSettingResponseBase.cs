/*
 * Receives presence settings from a JSON reply: a presence status string plus three parallel
 * groups named cfb, cfn and cfu, each made of an untyped value, an int timetype and a string
 * destination type. The Presence_Status property is declared before the other fields, which has no
 * effect on binding since Newtonsoft matches by key. Nothing is parsed or validated, and the three
 * groups are independent, so editing one group's key or type leaves the other two unchanged.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// SipPresenceSettingResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class SipPresenceSettingResponseBase
    {

        /// <summary>
        /// A missing presence_status key leaves null, so readers check for null before comparing
        /// the text.
        /// </summary>
        private string _presence_status;

        /// <summary>
        /// Presence_Status
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("presence_status")]
        public string Presence_Status
        {
            get
            {
                return this._presence_status;
            }
            set
            {
                this._presence_status = value;
            }
        }

        /// <summary>
        /// Cfb, Cfn and Cfu are object, so Newtonsoft gives a JObject or JArray for structured
        /// JSON, a string, bool, long or double for a primitive, and null for JSON null; readers
        /// must test the runtime type before casting.
        /// </summary>
        private object _cfb;

        private object _cfn;

        private object _cfu;

        /// <summary>
        /// The timetype values are ints: a missing key leaves 0, which looks the same as a real 0,
        /// while null or non-numeric text fails deserialization of the reply.
        /// </summary>
        private int _cfb_timetype;

        private int _cfn_timetype;

        private int _cfu_timetype;

        /// <summary>
        /// The destination types are plain strings with no allowed set of values enforced here.
        /// </summary>
        private string _cfb_destination_type;

        private string _cfn_destination_type;

        private string _cfu_destination_type;

        /// <summary>
        /// Cfb
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfb")]
        public object Cfb
        {
            // Each accessor reads or writes only its own field, so the groups never update one
            // another.
            get
            {
                return this._cfb;
            }
            set
            {
                this._cfb = value;
            }
        }

        /// <summary>
        /// Cfn
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfn")]
        public object Cfn
        {
            get
            {
                return this._cfn;
            }
            set
            {
                this._cfn = value;
            }
        }

        /// <summary>
        /// cfu 
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfu")]
        public object Cfu
        {
            get
            {
                return this._cfu;
            }
            set
            {
                this._cfu = value;
            }
        }

        /// <summary>
        /// cfb_timetype
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfb_timetype")]
        public int Cfb_Timetype
        {
            get
            {
                return this._cfb_timetype;
            }
            set
            {
                this._cfb_timetype = value;
            }
        }

        /// <summary>
        /// cfn_timetype
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfn_timetype")]
        public int Cfn_Timetype
        {
            get
            {
                return this._cfn_timetype;
            }
            set
            {
                this._cfn_timetype = value;
            }
        }

        /// <summary>
        /// cfu_timetype
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfu_timetype")]
        public int Cfu_Timetype
        {
            get
            {
                return this._cfu_timetype;
            }
            set
            {
                this._cfu_timetype = value;
            }
        }

        /// <summary>
        /// cfb_destination_type
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfb_destination_type")]
        public string Cfb_Destination_Type
        {
            get
            {
                return this._cfb_destination_type;
            }
            set
            {
                this._cfb_destination_type = value;
            }
        }

        /// <summary>
        /// cfn_destination_type
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfn_destination_type")]
        public string Cfn_Destination_Type
        {
            get
            {
                return this._cfn_destination_type;
            }
            set
            {
                this._cfn_destination_type = value;
            }
        }

        /// <summary>
        /// cfu_destination_type
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cfu_destination_type")]
        public string Cfu_Destination_Type
        {
            get
            {
                return this._cfu_destination_type;
            }
            set
            {
                this._cfu_destination_type = value;
            }
        }
    }
}
