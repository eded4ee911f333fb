/*
 * Receives the need_apply value of an add-paging-group reply as a raw string; nothing here parses
 * it into a bool.
 */
namespace TORDABEX.Intercom.API.Entities
{
    using Newtonsoft.Json;

    [System.SerializableAttribute()]
    public class AddPaginggroupResponseBase
    {
        private string _need_apply;

        [JsonProperty("need_apply")]
        public string Need_Apply
        {
            get { return this._need_apply; }
            set { this._need_apply = value; }
        }        
    }
}
