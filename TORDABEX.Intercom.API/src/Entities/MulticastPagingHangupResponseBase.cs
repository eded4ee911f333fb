/*
 * Receives a reply that binds only need_apply as a string; when the key is missing it stays null,
 * and any other key is ignored under default settings.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// MulticastPagingHangupResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class MulticastPagingHangupResponseBase
    {
        private string _need_apply;

        /// <summary>
        /// need_apply
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("need_apply")]
        public string Need_Apply
        {
            get
            {
                return this._need_apply;
            }
            set
            {
                this._need_apply = value;
            }
        }
    }
}
