/*
 * Receives a status reply made only of version and model strings, binding hyphenated JSON keys
 * such as "base-version" onto C# properties. A hyphen cannot appear in a C# identifier, so each
 * property binds only through its JsonProperty attribute, and dropping one leaves that property
 * null after deserialization. No value is parsed, compared or checked, and the eight properties do
 * not depend on one another.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// GetSystemGeneralStatusResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class GetSystemGeneralStatusResponseBase
    {

        /// <summary>
        /// A key missing from the reply leaves its field null rather than an empty string, so
        /// readers need a null test before using any version.
        /// </summary>
        private string _baseVersion;

        private string _bootVersion;

        private string _coreVersion;

        private string _gswaveVersion;

        private string _langVersion;

        private string _productModel;

        /// <summary>
        /// Versions stay text, so ordering them needs parsing first: an ordinal string comparison
        /// puts "10.0" before "9.0" because '1' sorts before '9'.
        /// </summary>
        private string _progVersion;

        private string _rcvrVersion;

        /// <summary>
        /// Base Version
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("base-version")]
        public string BaseVersion
        {
            // Each accessor touches only its own field, so assigning one version never changes
            // another and the object keeps no derived state.
            get
            {
                return this._baseVersion;
            }
            set
            {
                this._baseVersion = value;
            }
        }

        /// <summary>
        /// Boot Version
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("boot-version")]
        public string BootVersion
        {
            get
            {
                return this._bootVersion;
            }
            set
            {
                this._bootVersion = value;
            }
        }

        /// <summary>
        /// Core Version
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("core-version")]
        public string CoreVersion
        {
            get
            {
                return this._coreVersion;
            }
            set
            {
                this._coreVersion = value;
            }
        }

        /// <summary>
        /// Gswave Version
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("gswave-version")]
        public string GswaveVersion
        {
            get
            {
                return this._gswaveVersion;
            }
            set
            {
                this._gswaveVersion = value;
            }
        }

        /// <summary>
        /// Lang Version
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("lang-version")]
        public string LangVersion
        {
            get
            {
                return this._langVersion;
            }
            set
            {
                this._langVersion = value;
            }
        }

        /// <summary>
        /// Product Model
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("product-model")]
        public string ProductModel
        {
            // Newtonsoft first looks for an exact key match and then falls back to a
            // case-insensitive one, so "Product-Model" in a reply would still land here.
            get
            {
                return this._productModel;
            }
            set
            {
                this._productModel = value;
            }
        }

        /// <summary>
        /// Prog Version
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("prog-version")]
        public string ProgVersion
        {
            get
            {
                return this._progVersion;
            }
            set
            {
                this._progVersion = value;
            }
        }

        /// <summary>
        /// Rcvr Version
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("rcvr-version")]
        public string RcvrVersion
        {
            get
            {
                return this._rcvrVersion;
            }
            set
            {
                this._rcvrVersion = value;
            }
        }
    }
}
