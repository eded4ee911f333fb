/*
 * Holds the request and response bodies for a dial between extensions. DialExtensionRequestBase is
 * written by Json.NET under lower-case keys, and the reply is read into DialExtensionResponseBase.
 * Neither class validates its values.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// 分机外呼请求
    /// </summary>
    [Serializable]
    public class DialExtensionRequestBase
    {
        /// <summary>
        /// Under Json.NET defaults, unset strings serialize as JSON null, so a request sent before
        /// these members are assigned carries explicit nulls rather than omitting the keys.
        /// </summary>
        private string _action;

        /// <summary>
        /// 指令类型
        /// </summary>
        [JsonProperty("action")]
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private string _callee;

        /// <summary>
        /// 被叫方分机
        /// </summary>
        [JsonProperty("callee")]
        public string Callee
        {
            get { return _callee; }
            set { _callee = value; }
        }

        private string _caller;

        /// <summary>
        /// 主叫方分机
        /// </summary>
        [JsonProperty("caller")]
        public string Caller
        {
            get { return _caller; }
            set { _caller = value; }
        }

        private string _cookie;

        /// <summary>
        /// 唯一编码
        /// </summary>
        [JsonProperty("cookie")]
        public string Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }
    }

    /// <summary>
    /// 分机外呼响应
    /// </summary>
    [Serializable]
    public class DialExtensionResponseBase
    {
        /// <summary>
        /// The response binds only need_apply, so any other keys in the reply are ignored under
        /// default settings.
        /// </summary>
        private string _need_apply;

        [JsonProperty("need_apply")]
        public string Need_Apply
        {
            get { return _need_apply; }
            set { _need_apply = value; }
        }
    }
}
