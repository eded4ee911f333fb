/*
 * Holds one account record read from or written to JSON. Each JsonProperty attribute binds a
 * property to its key, so Json.NET goes through these getters and setters to the private fields.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;

    [System.SerializableAttribute()]
    public class AccountResponseBase
    {
        private string _account_type;
        private string _addr;
        private string _extension;
        /// <summary>
        /// Typed as object rather than string, so the fullname value is kept in whatever form
        /// Json.NET produces for it, such as a string or a token object.
        /// </summary>
        private object _fullname;
        private string _status;

        [JsonProperty("account_type")]
        public string Account_Type
        {
            get { return this._account_type; }
            set { this._account_type = value; }
        }

        [JsonProperty("addr")]
        public string Addr
        {
            get { return this._addr; }
            set { this._addr = value; }
        }

        [JsonProperty("extension")]
        public string Extension
        {
            get { return this._extension; }
            set { this._extension = value; }
        }

        [JsonProperty("fullname")]
        public object Fullname
        {
            get { return this._fullname; }
            set { this._fullname = value; }
        }

        [JsonProperty("status")]
        public string Status
        {
            get { return this._status; }
            set { this._status = value; }
        }        
    }
}
