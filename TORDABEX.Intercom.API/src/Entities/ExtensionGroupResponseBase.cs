/*
 * Maps one extension group record from JSON: four string properties, each bound by JsonProperty to
 * a snake_case key, with no validation or conversion.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class ExtensionGroupResponseBase
    {
        private string _group_id;

        /// <summary>
        /// 分机组ID
        /// </summary>
        [JsonProperty("group_id")]
        public string Group_Id
        {
            get { return _group_id; }
            set { _group_id = value; }
        }

        private string _group_name;

        /// <summary>
        /// 分机组名称
        /// </summary>
        [JsonProperty("group_name")]
        public string Group_Name
        {
            get { return _group_name; }
            set { _group_name = value; }
        }

        /// <summary>
        /// Members is a single string, not a list. Any separator inside it comes from the payload
        /// and nothing here splits it, so callers must parse it themselves.
        /// </summary>
        private string _members;

        /// <summary>
        /// 成员
        /// </summary>
        [JsonProperty("members")]
        public string Members
        {
            get { return _members; }
            set { _members = value; }
        }

        private string _tmp;

        /// <summary>
        /// 临时的
        /// </summary>
        [JsonProperty("tmp")]
        public string Tmp
        {
            get { return _tmp; }
            set { _tmp = value; }
        }
    }
}
