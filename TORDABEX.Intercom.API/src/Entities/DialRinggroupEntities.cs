/*
 * Holds the request and response bodies for dialing a ring group from an outside caller. The
 * request combines Action and Cookie with an outcaller and a ringgroup target, and the response
 * exposes just need_apply. Properties bind to lower-case keys through JsonProperty and hold
 * strings without validation.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// 呼叫环路组响应
    /// </summary>
    [Serializable]
    public class DialRinggroupResponseBase
    {
        private string _need_apply;

        /// <summary>
        /// 是否需要应答
        /// </summary>
        [JsonProperty("need_apply")]
        public string Need_Apply
        {
            get { return _need_apply; }
            set { _need_apply = value; }
        }
    }

    /// <summary>
    /// 呼叫环路组请求
    /// </summary>
    [Serializable]
    public class DialRinggroupRequestBase
    {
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

        private string _outcaller;

        /// <summary>
        /// 外线主叫方
        /// </summary>
        [JsonProperty("outcaller")]
        public string Outcaller
        {
            get { return _outcaller; }
            set { _outcaller = value; }
        }

        /// <summary>
        /// Ringgroup is a string, so a numeric group identifier must be formatted as text before it
        /// is assigned. Json.NET then writes it as a JSON string rather than a number.
        /// </summary>
        private string _ringgroup;

        /// <summary>
        /// 环路组
        /// </summary>
        [JsonProperty("ringgroup")]
        public string Ringgroup
        {
            get { return _ringgroup; }
            set { _ringgroup = value; }
        }
    }
}
