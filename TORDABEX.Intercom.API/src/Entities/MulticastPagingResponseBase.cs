/*
 * Receives a reply binding only need_apply as text; a reply lacking that key leaves it null, so
 * readers test for null before comparing it.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// MulticastPagingResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class MulticastPagingResponseBase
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
