/*
 * Holds seven string fields of a request, each bound to a lowercase JSON key by a Newtonsoft
 * attribute, so a caller fills the object and a serializer writes it as the request body. Every
 * property is a bare get/set over its private field, so nothing is validated, trimmed or
 * defaulted, and any property left unset stays null. The [Serializable] mark lets runtime
 * serialization store the private fields by their names.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// GetListAccountRequestBase
    /// </summary>
    [System.SerializableAttribute()]
    public class GetListAccountRequestBase
    {
        /// <summary>
        /// The wire name comes from the attribute string, not the C# name, so renaming this field
        /// or its property keeps the key "action"; editing the attribute changes what the server
        /// receives.
        /// </summary>
        private string _action;

        private string _cookie;

        /// <summary>
        /// Item_Num and Page are typed as string, so a caller wanting page 2 sets "2" and the JSON
        /// carries the quoted text "2"; nothing here checks that the text is a number.
        /// </summary>
        private string _item_num;

        private string _options;

        private string _page;

        private string _sidx;

        private string _sord;
        /// <summary>
        /// action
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
        /// cookie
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

        /// <summary>
        /// Item_Num
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("item_num")]
        public string Item_Num
        {
            get
            {
                return this._item_num;
            }
            set
            {
                this._item_num = value;
            }
        }

        /// <summary>
        /// Options
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("options")]
        public string Options
        {
            get
            {
                return this._options;
            }
            set
            {
                this._options = value;
            }
        }

        /// <summary>
        /// Page
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("page")]
        public string Page
        {
            get
            {
                return this._page;
            }
            set
            {
                this._page = value;
            }
        }


        /// <summary>
        /// Sidx
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sidx")]
        public string Sidx
        {
            get
            {
                return this._sidx;
            }
            set
            {
                this._sidx = value;
            }
        }


        /// <summary>
        /// Sord
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sord")]
        public string Sord
        {
            get
            {
                return this._sord;
            }
            set
            {
                this._sord = value;
            }
        }
    }
}
