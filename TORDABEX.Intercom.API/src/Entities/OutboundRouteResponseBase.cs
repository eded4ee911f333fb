/*
 * Receives one entry of an outbound-route reply: a members list of untyped items plus index, name,
 * pattern, permission, sequence and out-of-service values. The constructor seeds members with an
 * empty list so a reply without that key leaves an empty collection, and Newtonsoft's default
 * handling adds items to that list when the key is present.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// OutboundRouteResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class OutboundRouteResponseBase
    {
        /// <summary>
        /// Items are typed object, so Newtonsoft stores JSON objects and arrays as JObject and
        /// JArray and primitives as long, double, string or bool; a member 5 arrives as a boxed
        /// long, so casting it with (int) throws, and Convert.ToInt32 is needed instead.
        /// </summary>
        private System.Collections.Generic.List<object> _members;

        /// <summary>
        /// OutboundRouteResponseBase
        /// </summary>
        public OutboundRouteResponseBase()
        {
            // The property is spelled members in lowercase, unlike the other properties; the field
            // has no initializer, so this check always creates the list.
            if (members == null)
            {
                members = new System.Collections.Generic.List<object>();
            }
        }

        private string _out_of_service;

        /// <summary>
        /// Outbound_Rt_Index and Sequence are ints: missing keys leave 0, and null, non-numeric
        /// text or a number beyond the int range fails deserialization.
        /// </summary>
        private int _outbound_rt_index;

        private string _outbound_rt_name;

        /// <summary>
        /// Pattern and Permission are kept as text with no parsing or checks.
        /// </summary>
        private string _pattern;

        private string _permission;

        private int _sequence;

        /// <summary>
        /// Members
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("members")]
        public System.Collections.Generic.List<object> members
        {
            get
            {
                return this._members;
            }
            set
            {
                this._members = value;
            }
        }

        /// <summary>
        /// Out_of_Service
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("out_of_service")]
        public string Out_Of_Service
        {
            get
            {
                return this._out_of_service;
            }
            set
            {
                this._out_of_service = value;
            }
        }

        /// <summary>
        /// Outbound_Rt_Index
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("outbound_rt_index")]
        public int Outbound_Rt_Index
        {
            get
            {
                return this._outbound_rt_index;
            }
            set
            {
                this._outbound_rt_index = value;
            }
        }

        /// <summary>
        /// Outbound_Rt_Name
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("outbound_rt_name")]
        public string Outbound_Rt_Name
        {
            get
            {
                return this._outbound_rt_name;
            }
            set
            {
                this._outbound_rt_name = value;
            }
        }

        /// <summary>
        /// Pattern
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("pattern")]
        public string Pattern
        {
            get
            {
                return this._pattern;
            }
            set
            {
                this._pattern = value;
            }
        }

        /// <summary>
        /// Permission
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("permission")]
        public string Permission
        {
            get
            {
                return this._permission;
            }
            set
            {
                this._permission = value;
            }
        }

        /// <summary>
        /// Sequence
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sequence")]
        public int Sequence
        {
            get
            {
                return this._sequence;
            }
            set
            {
                this._sequence = value;
            }
        }
    }
}
