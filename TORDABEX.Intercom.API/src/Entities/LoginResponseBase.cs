/*
 * Receives a reply whose one bound key is "Cookie", capitalised unlike the request types'
 * "cookie"; Newtonsoft falls back to a case-insensitive match on read, so either spelling fills
 * it.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// LoginResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class LoginResponseBase
    {

        private string _cookie;

        /// <summary>
        /// Cookie
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("Cookie")]
        public string Cookie
        {
            get
            {
                return this._cookie;
            }
            set
            {
                this._cookie = value;
            }
        }
    }
}
