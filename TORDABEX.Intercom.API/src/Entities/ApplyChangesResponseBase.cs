/*
 * Reads the reply's settings value into one string; the JSON key bound here carries a leading
 * underscore.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;

    [System.SerializableAttribute()]
    public class ApplyChangesResponseBase
    {
        private string _settings;

        [JsonProperty("_settings")]
        public string Settings
        {
            get { return this._settings; }
            set { this._settings = value; }
        }        
    }
}
