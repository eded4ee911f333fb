/*
 * JSON body for updating a paging group: an action, a cookie, the group identifier, its type and
 * its members, each mapped to a lowercase key.
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class UpdatePaginggroupRequestBase
    {
        private String _action;
        private String _cookie;
        /// <summary>
        /// Members is a single string rather than a list, so however several members are joined
        /// into it is up to the caller.
        /// </summary>
        private String _members;
        private String _paginggroup;
        private String _paginggroup_type;

        [JsonProperty("action")]
        public String Action
        {
            get { return _action; }
            set { _action = value; }
        }
        [JsonProperty("cookie")]
        public String Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }
        [JsonProperty("members")]
        public String Members
        {
            get { return _members; }
            set { _members = value; }
        }
        /// <summary>
        /// Declared with the lowercase string keyword while its siblings use String; both name the
        /// same System.String type, so serialization is identical.
        /// </summary>
        [JsonProperty("paginggroup")]
        public string Paginggroup
        {
            get { return _paginggroup; }
            set { _paginggroup = value; }
        }
        /// <summary>
        /// The JSON key uses an underscore, "paginggroup_type", unlike the hyphenated keys in the
        /// system-status reply.
        /// </summary>
        [JsonProperty("paginggroup_type")]
        public String Paginggroup_Type
        {
            get { return _paginggroup_type; }
            set { _paginggroup_type = value; }
        }
    }
}
