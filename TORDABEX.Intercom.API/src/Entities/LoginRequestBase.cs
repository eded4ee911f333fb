/*
 * Holds four strings, action, token, url and user, each bound to a lowercase JSON key by a
 * Newtonsoft attribute and stored as assigned. Unlike the other request types shown, it has no
 * cookie key.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// LoginRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class LoginRequestBase
    {

        private string _action;

        /// <summary>
        /// No field has an initializer or a check, so under default settings an unset value is
        /// serialized as null, and an empty string is sent as "" without complaint.
        /// </summary>
        private string _token;

        /// <summary>
        /// Url is held as text and is not parsed as a Uri, so a malformed value is only noticed by
        /// whatever consumes it.
        /// </summary>
        private string _url;

        private string _user;

        /// <summary>
        /// Action
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("action")]
        public string Action
        {
            get
            {
                return this._action;
            }
            set
            {
                this._action = value;
            }
        }

        /// <summary>
        /// Token
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("token")]
        public string Token
        {
            get
            {
                return this._token;
            }
            set
            {
                this._token = value;
            }
        }

        /// <summary>
        /// Url
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("url")]
        public string Url
        {
            get
            {
                return this._url;
            }
            set
            {
                this._url = value;
            }
        }

        /// <summary>
        /// User
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("user")]
        public string User
        {
            get
            {
                return this._user;
            }
            set
            {
                this._user = value;
            }
        }
    }
}
