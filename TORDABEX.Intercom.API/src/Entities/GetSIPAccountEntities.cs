/*
 * Defines the request and response for fetching one SIP extension. The request names an extension
 * along with Action and Cookie. The response nests ExtensionResponseBase and
 * CtiFeaturePrivilegeResponseBase together with a presence-settings list and a voicemail object.
 * Its constructor pre-fills every nested member, so each one is non-null after deserialization
 * unless the payload explicitly sets it to null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// 获取SIP分机请求
    /// </summary>
    [Serializable]
    public class GetSIPAccountRequestBase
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

        private string _extension;

        /// <summary>
        /// 分机号
        /// </summary>
        [JsonProperty("extension")]
        public string Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }
    }

    /// <summary>
    /// 获取SIP分机响应
    /// </summary>
    [Serializable]
    public class GetSIPAccountResponseBase
    {
        private ExtensionResponseBase _extension;

        /// <summary>
        /// 分机参数
        /// </summary>
        [JsonProperty("extension")]
        public ExtensionResponseBase Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }

        private List<SipPresenceSettingResponseBase> _sip_presence_settings;

        /// <summary>
        /// SIP在线设置
        /// </summary>
        [JsonProperty("sip_presence_settings")]
        public List<SipPresenceSettingResponseBase> Sip_Presence_Settings
        {
            get { return _sip_presence_settings; }
            set { _sip_presence_settings = value; }
        }

        private CtiFeaturePrivilegeResponseBase _cti_feature_privilege;

        /// <summary>
        /// 分机权限
        /// </summary>
        [JsonProperty("cti_feature_privilege")]
        public CtiFeaturePrivilegeResponseBase Cti_Feature_Privilege
        {
            get { return _cti_feature_privilege; }
            set { _cti_feature_privilege = value; }
        }

        /// <summary>
        /// Its property is named voicemail in lower case, unlike its siblings. The JSON key is
        /// fixed by JsonProperty either way.
        /// </summary>
        private VoicemailResponseBase _voicemail;

        /// <summary>
        /// 语音信箱
        /// </summary>
        [JsonProperty("voicemail")]
        public VoicemailResponseBase voicemail
        {
            get { return _voicemail; }
            set { _voicemail = value; }
        }

        /// <summary>
        /// Each null check is true here because the backing fields have no initializers, so all
        /// four members start as fresh empty instances. Json.NET runs this constructor first and
        /// then assigns only the keys present in the payload. For example, a missing voicemail key
        /// leaves the empty instance, while "voicemail": null replaces it with null under default
        /// settings.
        /// </summary>
        public GetSIPAccountResponseBase()
        {
            if (Extension == null)
            {
                Extension = new ExtensionResponseBase();
            }
            if (Sip_Presence_Settings == null)
            {
                Sip_Presence_Settings = new List<SipPresenceSettingResponseBase>();
            }
            if (Cti_Feature_Privilege == null)
            {
                Cti_Feature_Privilege = new CtiFeaturePrivilegeResponseBase();
            }
            if (voicemail == null)
            {
                voicemail = new VoicemailResponseBase();
            }
        }
    }
}
