/*
 * Carries the fields of a request that adds a paging group, written by Json.NET under the keys
 * named in the attributes. Every value is a string, including number_allowed, so each goes out as
 * a JSON string and the caller formats it.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;

    [System.SerializableAttribute()]
    public class AddPaginggroupRequestBase
    {
        private string _action;
        /// <summary>
        /// Nothing here sets the cookie; the caller must fill it before serialization, or null is
        /// written.
        /// </summary>
        private string _cookie;
        private string _extension;
        /// <summary>
        /// Members is a single string, not a list, so how several members are joined is left to the
        /// caller.
        /// </summary>
        private string _members;
        private string _number_allowed;
        private string _paginggroup_name;
        private string _paginggroup_type;

        [JsonProperty("action")]
        public string Action
        {
            get { return this._action; }
            set { this._action = value; }
        }        

        [JsonProperty("cookie")]
        public string Cookie
        {
            get { return this._cookie; }
            set { this._cookie = value; }
        }

        [JsonProperty("extension")]
        public string Extension
        {
            get { return this._extension; }
            set { this._extension = value; }
        }

        [JsonProperty("members")]
        public string Members
        {
            get { return this._members; }
            set { this._members = value; }
        }

        [JsonProperty("number_allowed")]
        public string Number_Allowed
        {
            get { return this._number_allowed; }
            set { this._number_allowed = value; }
        }

        [JsonProperty("paginggroup_name")]
        public string Paginggroup_Name
        {
            get { return this._paginggroup_name; }
            set { this._paginggroup_name = value; }
        }

        [JsonProperty("paginggroup_type")]
        public string Paginggroup_Type
        {
            get { return this._paginggroup_type; }
            set { this._paginggroup_type = value; }
        }
    }
}
