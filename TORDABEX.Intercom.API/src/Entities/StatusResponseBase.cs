/*
 * Receives a reply binding only the int key status; a reply without it leaves 0, so absence and a
 * real 0 look the same, and null fails deserialization.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// StatusResponse
    /// </summary>
    [System.SerializableAttribute()]
    public class StatusResponseBase
    {

        private int _status;

        /// <summary>
        /// Status
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("status")]
        public int Status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }
    }
}
