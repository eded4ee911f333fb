/*
 * Defines the JSON bodies for outbound calls: a response for an extension dialing an outside line,
 * and a request/response pair for a dial where both parties are outside numbers. Every class maps
 * its properties to snake_case keys through JsonProperty and stores values without checks. Both
 * response classes carry only the single need_apply string.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    #region 分机呼外线

    /// <summary>
    /// 分机呼外线响应
    /// </summary>
    [Serializable]
    public class DialOutboundResponseBase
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
    #endregion

    #region 主叫与被叫外线拨号

    /// <summary>
    /// 主被叫外线拨号请求
    /// </summary>
    [Serializable]
    public class DialOutboundTwoRequestBase
    {

        /// <summary>
        /// This request uses the outcaller/outcallee keys rather than the caller/callee keys of
        /// DialExtensionRequestBase, so the two request classes produce different JSON and cannot
        /// stand in for each other.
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

        private string _outcallee;

        /// <summary>
        /// 外线被叫方
        /// </summary>
        [JsonProperty("outcallee")]
        public string Outcallee
        {
            get { return _outcallee; }
            set { _outcallee = value; }
        }
    }

    /// <summary>
    /// 主被叫外线拨号响应
    /// </summary>
    [Serializable]
    public class DialOutboundTwoResponseBase
    {
        /// <summary>
        /// This class has the same shape as DialOutboundResponseBase, since both bind only
        /// need_apply, so a payload for one deserializes equally into the other.
        /// </summary>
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
    #endregion
}
