/*
 * Carries two strings, action and cookie, bound by Newtonsoft attributes to lowercase JSON keys;
 * each is stored exactly as set and stays null until assigned.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// GetSystemGeneralStatusRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class GetSystemGeneralStatusRequestBase
    {

        /// <summary>
        /// Because the class is [Serializable], runtime serialization records these private fields
        /// by name, so renaming them changes that stored form.
        /// </summary>
        private string _action;

        private string _cookie;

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
        /// Cookie
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cookie")]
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
