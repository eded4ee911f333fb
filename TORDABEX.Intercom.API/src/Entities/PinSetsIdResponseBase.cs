/*
 * Receives one entry of a pin-set list reply, holding the id, the name and record_in_cdr, all kept
 * as strings exactly as the JSON held them.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// PinSetsIdResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class PinSetsIdResponseBase
    {
        /// <summary>
        /// Pin_Sets_Id is a string even if it holds digits, so "7" and "07" stay distinct values
        /// and sorting is by text, not number.
        /// </summary>
        private string _pin_sets_id;

        private string _pin_sets_name;

        /// <summary>
        /// Record_In_Cdr is stored as raw text; nothing maps it to a bool, so readers compare the
        /// string themselves.
        /// </summary>
        private string _record_in_cdr;

        /// <summary>
        /// Pin_Sets_Id
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("pin_sets_id")]
        public string Pin_Sets_Id
        {
            get
            {
                return this._pin_sets_id;
            }
            set
            {
                this._pin_sets_id = value;
            }
        }

        /// <summary>
        /// Pin_Sets_Name
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("pin_sets_name")]
        public string Pin_Sets_Name
        {
            get
            {
                return this._pin_sets_name;
            }
            set
            {
                this._pin_sets_name = value;
            }
        }

        /// <summary>
        /// Record_In_Cdr
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("record_in_cdr")]
        public string Record_In_Cdr
        {
            get
            {
                return this._record_in_cdr;
            }
            set
            {
                this._record_in_cdr = value;
            }
        }
    }
}
