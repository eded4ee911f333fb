/*
 * Describes two JSON shapes for one extension. CtiFeaturePrivilegeResponseBase is a small set of
 * string status and permission values, and ExtensionResponseBase is a large flat settings record.
 * They are the types of the cti_feature_privilege and extension members of
 * GetSIPAccountResponseBase, and Json.NET fills both through the JsonProperty key on each
 * property. The declared CLR type decides how an incoming value behaves: string members accept any
 * primitive token, int members read 0 when the key is absent and reject null, and object members
 * keep whatever token Json.NET produced.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// 获取分机权限
    /// </summary>
    [Serializable]
    public class CtiFeaturePrivilegeResponseBase
    {
        /// <summary>
        /// Each CTI value is stored verbatim as text. A numeric token in the payload is converted
        /// to its string form, for example a JSON 1 becomes "1".
        /// </summary>
        private string _extension_status;

        /// <summary>
        /// 分机状态
        /// </summary>
        [JsonProperty("extension_status")]
        public string Extension_Status
        {
            get { return _extension_status; }
            set { _extension_status = value; }
        }

        private string _active_call;

        /// <summary>
        /// 通话状态
        /// </summary>
        [JsonProperty("active_call")]
        public string Active_Call
        {
            get { return _active_call; }
            set { _active_call = value; }
        }

        private string _hangup;

        /// <summary>
        /// 挂断电话
        /// </summary>
        [JsonProperty("hangup")]
        public string Hangup
        {
            get { return _hangup; }
            set { _hangup = value; }
        }

        private string _callbarge;

        /// <summary>
        /// 强插监听
        /// </summary>
        [JsonProperty("callbarge")]
        public string Callbarge
        {
            get { return _callbarge; }
            set { _callbarge = value; }
        }
    }

    /// <summary>
    /// 分机参数
    /// </summary>
    [Serializable]
    public class ExtensionResponseBase
    {
        /// <summary>
        /// Account_Type and most settings below are strings, so numeric tokens arrive as text. Code
        /// testing these values must compare strings, not numbers.
        /// </summary>
        private string _account_type;

        [JsonProperty("account_type")]
        public string Account_Type
        {
            get { return _account_type; }
            set { _account_type = value; }
        }

        private string _fullname;

        [JsonProperty("fullname")]
        public string Fullname
        {
            get { return _fullname; }
            set { _fullname = value; }
        }

        private string _hasvoicemail;

        [JsonProperty("hasvoicemail")]
        public string Hasvoicemail
        {
            get { return _hasvoicemail; }
            set { _hasvoicemail = value; }
        }

        private string _cidnumber;

        [JsonProperty("cidnumber")]
        public string Cidnumber
        {
            get { return _cidnumber; }
            set { _cidnumber = value; }
        }

        private string _secret;

        [JsonProperty("secret")]
        public string Secret
        {
            get { return _secret; }
            set { _secret = value; }
        }

        private string _vmsecret;

        [JsonProperty("vmsecret")]
        public string Vmsecret
        {
            get { return _vmsecret; }
            set { _vmsecret = value; }
        }

        private string _skip_vmsecret;

        [JsonProperty("skip_vmsecret")]
        public string Skip_Vmsecret
        {
            get { return _skip_vmsecret; }
            set { _skip_vmsecret = value; }
        }

        /// <summary>
        /// Ring_Timeout is typed object, unlike the int settings below, so its runtime type follows
        /// the JSON token: a JSON 30 arrives as a boxed long, a JSON "30" arrives as a string, and
        /// a missing key leaves null. A direct (int) cast of the boxed long throws
        /// InvalidCastException, while Convert.ToInt32 handles both the long and the numeric
        /// string.
        /// </summary>
        private object _ring_timeout;

        [JsonProperty("ring_timeout")]
        public object Ring_Timeout
        {
            get { return _ring_timeout; }
            set { _ring_timeout = value; }
        }

        private string _auto_record;

        [JsonProperty("auto_record")]
        public string Auto_Record
        {
            get { return _auto_record; }
            set { _auto_record = value; }
        }

        private string _encryption;

        [JsonProperty("encryption")]
        public string Encryption
        {
            get { return _encryption; }
            set { _encryption = value; }
        }

        private string _faxdetect;

        [JsonProperty("faxdetect")]
        public string Faxdetect
        {
            get { return _faxdetect; }
            set { _faxdetect = value; }
        }

        private string _fax_gateway;

        [JsonProperty("fax_gateway")]
        public string Fax_Gateway
        {
            get { return _fax_gateway; }
            set { _fax_gateway = value; }
        }

        private string _sendtofax;

        [JsonProperty("sendtofax")]
        public string Sendtofax
        {
            get { return _sendtofax; }
            set { _sendtofax = value; }
        }

        /// <summary>
        /// Strategy_Ipacl is a plain int. An absent key leaves 0, which looks the same as an
        /// explicit 0, and a JSON null makes Json.NET throw a JsonSerializationException for the
        /// whole response.
        /// </summary>
        private int _strategy_ipacl;

        [JsonProperty("strategy_ipacl")]
        public int Strategy_Ipacl
        {
            get { return _strategy_ipacl; }
            set { _strategy_ipacl = value; }
        }

        /// <summary>
        /// Local_Network1 through Local_Network10 are ten independent object slots that behave
        /// alike. Each keeps the raw value Json.NET produced: null, a primitive, or a
        /// JObject/JArray for nested JSON. Nothing here gathers them into a list, so code must read
        /// each slot by name.
        /// </summary>
        private object _local_network1;

        [JsonProperty("local_network1")]
        public object Local_Network1
        {
            get { return _local_network1; }
            set { _local_network1 = value; }
        }

        private object _local_network2;

        [JsonProperty("local_network2")]
        public object Local_Network2
        {
            get { return _local_network2; }
            set { _local_network2 = value; }
        }

        private object _local_network3;

        [JsonProperty("local_network3")]
        public object Local_Network3
        {
            get { return _local_network3; }
            set { _local_network3 = value; }
        }

        private object _local_network4;

        [JsonProperty("local_network4")]
        public object Local_Network4
        {
            get { return _local_network4; }
            set { _local_network4 = value; }
        }

        private object _local_network5;

        [JsonProperty("local_network5")]
        public object Local_Network5
        {
            get { return _local_network5; }
            set { _local_network5 = value; }
        }

        private object _local_network6;

        [JsonProperty("local_network6")]
        public object Local_Network6
        {
            get { return _local_network6; }
            set { _local_network6 = value; }
        }

        private object _local_network7;

        [JsonProperty("local_network7")]
        public object Local_Network7
        {
            get { return _local_network7; }
            set { _local_network7 = value; }
        }

        private object _local_network8;

        [JsonProperty("local_network8")]
        public object Local_Network8
        {
            get { return _local_network8; }
            set { _local_network8 = value; }
        }

        private object _local_network9;

        [JsonProperty("local_network9")]
        public object Local_Network9
        {
            get { return _local_network9; }
            set { _local_network9 = value; }
        }

        private object _local_network10;

        [JsonProperty("local_network10")]
        public object Local_Network10
        {
            get { return _local_network10; }
            set { _local_network10 = value; }
        }

        /// <summary>
        /// Specific_Ip is also object, so a quoted value arrives as System.String while a nested
        /// structure arrives as a JObject or JArray. Check the runtime type before using it.
        /// </summary>
        private object _specific_ip;

        [JsonProperty("specific_ip")]
        public object Specific_Ip
        {
            get { return _specific_ip; }
            set { _specific_ip = value; }
        }

        /// <summary>
        /// Allow is one string. If the payload packs several values into it, the caller must split
        /// them, since no parsing happens here.
        /// </summary>
        private string _allow;

        [JsonProperty("allow")]
        public string Allow
        {
            get { return _allow; }
            set { _allow = value; }
        }

        private string _dnd;

        [JsonProperty("dnd")]
        public string Dnd
        {
            get { return _dnd; }
            set { _dnd = value; }
        }

        /// <summary>
        /// Dnd_Timetype is an int while Dnd above is a string, so the two keys convert differently:
        /// dnd may be null, but a null dnd_timetype fails deserialization.
        /// </summary>
        private int _dnd_timetype;

        [JsonProperty("dnd_timetype")]
        public int Dnd_Timetype
        {
            get { return _dnd_timetype; }
            set { _dnd_timetype = value; }
        }

        private string _permission;

        [JsonProperty("permission")]
        public string Permission
        {
            get { return _permission; }
            set { _permission = value; }
        }

        private string _nat;

        [JsonProperty("nat")]
        public string Nat
        {
            get { return _nat; }
            set { _nat = value; }
        }

        private string _bypass_outrt_auth;

        [JsonProperty("bypass_outrt_auth")]
        public string Bypass_Outrt_Auth
        {
            get { return _bypass_outrt_auth; }
            set { _bypass_outrt_auth = value; }
        }

        /// <summary>
        /// Skip_Auth_Timetype is read as an int while Bypass_Outrt_Auth above is a string. The
        /// class keeps both as received and does not check that they agree.
        /// </summary>
        private int _skip_auth_timetype;

        [JsonProperty("skip_auth_timetype")]
        public int Skip_Auth_Timetype
        {
            get { return _skip_auth_timetype; }
            set { _skip_auth_timetype = value; }
        }

        private string _t38_udptl;

        [JsonProperty("t38_udptl")]
        public string T38_Udptl
        {
            get { return _t38_udptl; }
            set { _t38_udptl = value; }
        }

        private string _directmedia;

        [JsonProperty("directmedia")]
        public string Directmedia
        {
            get { return _directmedia; }
            set { _directmedia = value; }
        }

        private string _dtmfmode;

        [JsonProperty("dtmfmode")]
        public string Dtmfmode
        {
            get { return _dtmfmode; }
            set { _dtmfmode = value; }
        }

        private string _enable_qualify;

        [JsonProperty("enable_qualify")]
        public string Enable_Qualify
        {
            get { return _enable_qualify; }
            set { _enable_qualify = value; }
        }

        /// <summary>
        /// Qualify and Qualifyfreq are ints. Json.NET converts a numeric string such as "60" in the
        /// payload to 60, but a non-numeric string fails deserialization of the whole object.
        /// </summary>
        private int _qualify;

        [JsonProperty("qualify")]
        public int Qualify
        {
            get { return _qualify; }
            set { _qualify = value; }
        }

        private int _qualifyfreq;

        [JsonProperty("qualifyfreq")]
        public int Qualifyfreq
        {
            get { return _qualifyfreq; }
            set { _qualifyfreq = value; }
        }

        private string _authid;

        [JsonProperty("authid")]
        public string Authid
        {
            get { return _authid; }
            set { _authid = value; }
        }

        private string _tel_uri;

        [JsonProperty("tel_uri")]
        public string Tel_Uri
        {
            get { return _tel_uri; }
            set { _tel_uri = value; }
        }

        private string _enablehotdesk;

        [JsonProperty("enablehotdesk")]
        public string Enablehotdesk
        {
            get { return _enablehotdesk; }
            set { _enablehotdesk = value; }
        }

        /// <summary>
        /// User_Outrt_Passwd is object, so it may arrive as a string, as a boxed long if the digits
        /// are sent unquoted, or as null. Code that needs text must handle each case, since a cast
        /// to string fails on a boxed long.
        /// </summary>
        private object _user_outrt_passwd;

        [JsonProperty("user_outrt_passwd")]
        public object User_Outrt_Passwd
        {
            get { return _user_outrt_passwd; }
            set { _user_outrt_passwd = value; }
        }

        private string _out_of_service;

        [JsonProperty("out_of_service")]
        public string Out_Of_Service
        {
            get { return _out_of_service; }
            set { _out_of_service = value; }
        }

        private string _mohsuggest;

        [JsonProperty("mohsuggest")]
        public string Mohsuggest
        {
            get { return _mohsuggest; }
            set { _mohsuggest = value; }
        }

        private string _cc_agent_policy;

        [JsonProperty("cc_agent_policy")]
        public string Cc_Agent_Policy
        {
            get { return _cc_agent_policy; }
            set { _cc_agent_policy = value; }
        }

        private string _cc_monitor_policy;

        [JsonProperty("cc_monitor_policy")]
        public string Cc_Monitor_Policy
        {
            get { return _cc_monitor_policy; }
            set { _cc_monitor_policy = value; }
        }

        /// <summary>
        /// Cc_Max_Agents and Cc_Max_Monitors read 0 when their keys are absent, so a 0 alone does
        /// not show whether a limit was actually sent.
        /// </summary>
        private int _cc_max_agents;

        [JsonProperty("cc_max_agents")]
        public int Cc_Max_Agents
        {
            get { return _cc_max_agents; }
            set { _cc_max_agents = value; }
        }

        private int _cc_max_monitors;

        [JsonProperty("cc_max_monitors")]
        public int Cc_Max_Monitors
        {
            get { return _cc_max_monitors; }
            set { _cc_max_monitors = value; }
        }

        private string _en_ringboth;

        [JsonProperty("en_ringboth")]
        public string En_Ringboth
        {
            get { return _en_ringboth; }
            set { _en_ringboth = value; }
        }

        /// <summary>
        /// External_Number is object, so a number sent unquoted arrives as a boxed long rather than
        /// text, while a quoted one stays a string. Callers must check which one they received.
        /// </summary>
        private object _external_number;

        [JsonProperty("external_number")]
        public object External_Number
        {
            get { return _external_number; }
            set { _external_number = value; }
        }

        private string _use_callee_dod_on_fwd_rb;

        [JsonProperty("use_callee_dod_on_fwd_rb")]
        public string Use_Callee_Dod_On_Fwd_Rb
        {
            get { return _use_callee_dod_on_fwd_rb; }
            set { _use_callee_dod_on_fwd_rb = value; }
        }

        private string _use_callee_dod_on_fm;

        [JsonProperty("use_callee_dod_on_fm")]
        public string Use_Callee_Dod_On_Fm
        {
            get { return _use_callee_dod_on_fm; }
            set { _use_callee_dod_on_fm = value; }
        }

        /// <summary>
        /// Ringboth_Timetype is an int beside the string En_Ringboth, so an absent
        /// ringboth_timetype reads as 0 even when en_ringboth is present.
        /// </summary>
        private int _ringboth_timetype;

        [JsonProperty("ringboth_timetype")]
        public int Ringboth_Timetype
        {
            get { return _ringboth_timetype; }
            set { _ringboth_timetype = value; }
        }

        private string _enable_ldap;

        [JsonProperty("enable_ldap")]
        public string Enable_Ldap
        {
            get { return _enable_ldap; }
            set { _enable_ldap = value; }
        }

        /// <summary>
        /// Max_Contacts reads 0 when missing and throws on null. Any integer is accepted without a
        /// range check, including negatives.
        /// </summary>
        private int _max_contacts;

        [JsonProperty("max_contacts")]
        public int Max_Contacts
        {
            get { return _max_contacts; }
            set { _max_contacts = value; }
        }

        private string _custom_autoanswer;

        [JsonProperty("custom_autoanswer")]
        public string Custom_Autoanswer
        {
            get { return _custom_autoanswer; }
            set { _custom_autoanswer = value; }
        }

        /// <summary>
        /// Presence_Def_Script keeps whatever token Json.NET produced. Nested JSON stays a JObject
        /// or JArray rather than being bound to a typed class.
        /// </summary>
        private object _presence_def_script;

        [JsonProperty("presence_def_script")]
        public object Presence_Def_Script
        {
            get { return _presence_def_script; }
            set { _presence_def_script = value; }
        }

        private string _sca_enable;

        [JsonProperty("sca_enable")]
        public string Sca_Enable
        {
            get { return _sca_enable; }
            set { _sca_enable = value; }
        }

        private string _call_waiting;

        [JsonProperty("call_waiting")]
        public string Call_Waiting
        {
            get { return _call_waiting; }
            set { _call_waiting = value; }
        }

        /// <summary>
        /// The property is named Cmergcidnumber while its JSON key is emergcidnumber. Serialization
        /// uses the key, so renaming the property changes nothing on the wire but breaks C#
        /// callers.
        /// </summary>
        private object _emergcidnumber;

        [JsonProperty("emergcidnumber")]
        public object Cmergcidnumber
        {
            get { return _emergcidnumber; }
            set { _emergcidnumber = value; }
        }

        private string _presence_status;

        [JsonProperty("presence_status")]
        public string Presence_Status
        {
            get { return _presence_status; }
            set { _presence_status = value; }
        }

        /// <summary>
        /// Enable_Webrtc, Use_Avpf, Ice_Support and Media_Encryption are separate strings, and the
        /// class does not check them against one another.
        /// </summary>
        private string _enable_webrtc;

        [JsonProperty("enable_webrtc")]
        public string Enable_Webrtc
        {
            get { return _enable_webrtc; }
            set { _enable_webrtc = value; }
        }

        private string _use_avpf;

        [JsonProperty("use_avpf")]
        public string Use_Avpf
        {
            get { return _use_avpf; }
            set { _use_avpf = value; }
        }

        private string _ice_support;

        [JsonProperty("ice_support")]
        public string Ice_Support
        {
            get { return _ice_support; }
            set { _ice_support = value; }
        }

        private string _media_encryption;

        [JsonProperty("media_encryption")]
        public string Media_Encryption
        {
            get { return _media_encryption; }
            set { _media_encryption = value; }
        }

        private string _intranet_ip_filter;

        [JsonProperty("intranet_ip_filter")]
        public string Intranet_Ip_Filter
        {
            get { return _intranet_ip_filter; }
            set { _intranet_ip_filter = value; }
        }

        /// <summary>
        /// Alertinfo and Fwdwhitelist are object while Dndwhitelist below is a string, so the two
        /// whitelists bind differently. A JSON array becomes a JArray in Fwdwhitelist but makes
        /// deserialization fail for Dndwhitelist.
        /// </summary>
        private object _alertinfo;

        [JsonProperty("alertinfo")]
        public object Alertinfo
        {
            get { return _alertinfo; }
            set { _alertinfo = value; }
        }

        /// <summary>
        /// Limitime is a string, so a numeric value must be parsed by the caller before any
        /// arithmetic.
        /// </summary>
        private string _limitime;

        [JsonProperty("limitime")]
        public string Limitime
        {
            get { return _limitime; }
            set { _limitime = value; }
        }

        private object _fwdwhitelist;

        [JsonProperty("fwdwhitelist")]
        public object Fwdwhitelist
        {
            get { return _fwdwhitelist; }
            set { _fwdwhitelist = value; }
        }

        private string _missed_call;

        [JsonProperty("missed_call")]
        public string Missed_Call
        {
            get { return _missed_call; }
            set { _missed_call = value; }
        }

        private string _callbarging_monitor;

        [JsonProperty("callbarging_monitor")]
        public string Callbarging_Monitor
        {
            get { return _callbarging_monitor; }
            set { _callbarging_monitor = value; }
        }

        private string _dndwhitelist;

        [JsonProperty("dndwhitelist")]
        public string Dndwhitelist
        {
            get { return _dndwhitelist; }
            set { _dndwhitelist = value; }
        }

        /// <summary>
        /// Seamless_Transfer_Members is one string rather than a collection. Any separator inside
        /// it comes from the payload, and nothing here splits it.
        /// </summary>
        private string _seamless_transfer_members;

        [JsonProperty("seamless_transfer_members")]
        public string Seamless_Transfer_Members
        {
            get { return _seamless_transfer_members; }
            set { _seamless_transfer_members = value; }
        }

        /// <summary>
        /// The @ only marks a verbatim identifier, so the property is named extension in lower
        /// case. It binds the extension key inside the nested extension object of
        /// GetSIPAccountResponseBase, which makes the JSON path extension.extension.
        /// </summary>
        private string _extension;

        [JsonProperty("extension")]
        public string @extension
        {
            get { return _extension; }
            set { _extension = value; }
        }
    }
}
