/*
 * Provides shared request, response and error shapes: DataRequestBase carries Action, Cookie and
 * Options, DataResponseBase carries a Status, and ErrorBase carries a code, description, language
 * and internal code. Unlike the other entity classes, the request and response here bind
 * PascalCase keys, so Json.NET writes "Action" rather than "action" when serializing.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// 表示请求基类
    /// </summary>
    [Serializable]
    public class DataRequestBase
    {
        /// <summary>
        /// Deserialization still accepts "action", because Json.NET falls back to a
        /// case-insensitive name match. Serialization, however, always emits the exact "Action"
        /// spelling.
        /// </summary>
        private string _action;
        /// <summary>
        /// 指令类型
        /// </summary>
        [JsonProperty("Action")]
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private string _cookie;
        /// <summary>
        /// 唯一编码
        /// </summary>
        [JsonProperty("Cookie")]
        public string Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }

        /// <summary>
        /// Options is a single string, so any structured options must be encoded into it by the
        /// caller. Nothing here serializes nested values.
        /// </summary>
        private string _options;
        /// <summary>
        /// 选项
        /// </summary>
        [JsonProperty("Options")]
        public string Options
        {
            get { return _options; }
            set { _options = value; }
        }
    }

    /// <summary>
    /// 响应结果基类
    /// </summary>
    [Serializable]
    public class DataResponseBase
    {
        private string _status;
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("Status")]
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }

    /// <summary>
    /// 错误信息
    /// </summary>
    [Serializable]
    public class ErrorBase
    {
        /// <summary>
        /// Code and InternalCode are strings, so a numeric code such as 1001 in the payload is
        /// stored as "1001" and must be compared as text.
        /// </summary>
        private string _code;
        /// <summary>
        /// 错误编码
        /// </summary>
        [JsonProperty("code")]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        private string _description;
        /// <summary>
        /// 错误描述
        /// </summary>
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private string _language;
        /// <summary>
        /// 语言
        /// </summary>
        [JsonProperty("language")]
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        private string _internalCode;
        /// <summary>
        /// 内部错误编码
        /// </summary>
        [JsonProperty("internalCode")]
        public string InternalCode
        {
            get { return _internalCode; }
            set { _internalCode = value; }
        }
    }
}
