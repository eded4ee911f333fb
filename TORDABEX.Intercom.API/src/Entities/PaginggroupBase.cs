/*
 * Describes one paging-group entry as read from or written to JSON, with fifteen fields bound to
 * lowercase keys by Newtonsoft attributes. Most fields are strings kept exactly as received;
 * Custom_Prompt and Holiday are untyped objects, and Limitime is the only int. The type is the
 * element of ListPaginggroupResponseBase.Paginggroup, and every accessor is a plain pass-through,
 * so nothing is parsed, validated or derived between fields.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// PaginggroupBase
    /// </summary>
    [System.SerializableAttribute()]
    public class PaginggroupBase
    {

        /// <summary>
        /// An action key sits here as on the request types; it is bound like any other field and is
        /// null when the entry lacks it.
        /// </summary>
        private string _action;

        /// <summary>
        /// Custom_Date and Time stay strings; they are not turned into DateTime values, so any date
        /// arithmetic needs parsing by the caller.
        /// </summary>
        private string _custom_date;

        /// <summary>
        /// Being object, Custom_Prompt and Holiday take whatever JSON appears: an object or array
        /// becomes a JObject or JArray, a number a boxed long or double, text a string, and JSON
        /// null leaves null.
        /// </summary>
        private object _custom_prompt;

        private string _enable;

        private string _extension;

        private object _holiday;

        /// <summary>
        /// Limitime is the only int here, so a missing key leaves 0, while null, non-numeric text
        /// or a value past int.MaxValue (2147483647) makes deserialization of the whole reply fail.
        /// </summary>
        private int _limitime;

        /// <summary>
        /// Members is one string here, whereas OutboundRouteResponseBase reads members as a list; a
        /// JSON array under this key fails to bind to a string.
        /// </summary>
        private string _members;

        /// <summary>
        /// Multicast_Ip and Multicast_Port are text with no format or range check: "70000" is
        /// stored as a port just as readily as "5000".
        /// </summary>
        private string _multicast_ip;

        private string _multicast_port;

        private string _paginggroup_name;

        private string _paginggroup_type;

        /// <summary>
        /// Replace_Caller_Id and Enable are stored as raw strings, so any flag-like value keeps
        /// whatever spelling the JSON used.
        /// </summary>
        private string _replace_caller_id;

        private string _time;

        /// <summary>
        /// Tmp is bound like the rest and carried through unchanged.
        /// </summary>
        private string _tmp;

        /// <summary>
        /// Action
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("action")]
        public string Action
        {
            // Every property has a setter and default serialization writes all of them, so an
            // entry read from a reply can be serialized again under the same keys.
            get
            {
                return this._action;
            }
            set
            {
                this._action = value;
            }
        }

        /// <summary>
        /// Custom_Date
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("custom_date")]
        public string Custom_Date
        {
            get
            {
                return this._custom_date;
            }
            set
            {
                this._custom_date = value;
            }
        }

        /// <summary>
        /// Custom_Prompt
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("custom_prompt")]
        public object Custom_Prompt
        {
            get
            {
                return this._custom_prompt;
            }
            set
            {
                this._custom_prompt = value;
            }
        }

        /// <summary>
        /// Enable
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("enable")]
        public string Enable
        {
            get
            {
                return this._enable;
            }
            set
            {
                this._enable = value;
            }
        }

        /// <summary>
        /// Extension
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("extension")]
        public string Extension
        {
            get
            {
                return this._extension;
            }
            set
            {
                this._extension = value;
            }
        }

        /// <summary>
        /// Holiday
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("holiday")]
        public object Holiday
        {
            get
            {
                return this._holiday;
            }
            set
            {
                this._holiday = value;
            }
        }

        /// <summary>
        /// Limitime
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("limitime")]
        public int Limitime
        {
            get
            {
                return this._limitime;
            }
            set
            {
                this._limitime = value;
            }
        }

        /// <summary>
        /// Members
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("members")]
        public string Members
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
        /// Multicast_Ip
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("multicast_ip")]
        public string Multicast_Ip
        {
            get
            {
                return this._multicast_ip;
            }
            set
            {
                this._multicast_ip = value;
            }
        }

        /// <summary>
        /// Multicast_Port
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("multicast_port")]
        public string Multicast_Port
        {
            get
            {
                return this._multicast_port;
            }
            set
            {
                this._multicast_port = value;
            }
        }

        /// <summary>
        /// Paginggroup_Name
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("paginggroup_name")]
        public string Paginggroup_Name
        {
            get
            {
                return this._paginggroup_name;
            }
            set
            {
                this._paginggroup_name = value;
            }
        }

        /// <summary>
        /// Paginggroup_Type
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("paginggroup_type")]
        public string Paginggroup_Type
        {
            get
            {
                return this._paginggroup_type;
            }
            set
            {
                this._paginggroup_type = value;
            }
        }

        /// <summary>
        /// Replace_Caller_Id
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("replace_caller_id")]
        public string Replace_Caller_Id
        {
            get
            {
                return this._replace_caller_id;
            }
            set
            {
                this._replace_caller_id = value;
            }
        }

        /// <summary>
        /// Time
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("time")]
        public string Time
        {
            get
            {
                return this._time;
            }
            set
            {
                this._time = value;
            }
        }

        /// <summary>
        /// Tmp
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("tmp")]
        public string Tmp
        {
            get
            {
                return this._tmp;
            }
            set
            {
                this._tmp = value;
            }
        }
    }
}
