/*
 * Receives one page of PinSetsIdResponseBase entries and paging counters from a JSON reply. The
 * list key "pin_sets_id" is also the key of each entry's own id, but the two sit at different
 * nesting levels, so they do not collide during binding.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListPinSetsResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListPinSetsResponseBase
    {
        private System.Collections.Generic.List<PinSetsIdResponseBase> _pin_sets_id;

        /// <summary>
        /// ListPinSetsResponseBase
        /// </summary>
        public ListPinSetsResponseBase()
        {
            // With no field initializer this test always passes; the empty list gives callers
            // something to iterate when the key is absent, and Newtonsoft's default handling fills
            // it in place when the key is present.
            if (Pin_Sets_Id == null)
            {
                Pin_Sets_Id = new System.Collections.Generic.List<PinSetsIdResponseBase>();
            }
        }

        /// <summary>
        /// The ints stay 0 when their keys are missing, and a JSON null in them fails
        /// deserialization.
        /// </summary>
        private int _total_item;

        private int _total_page;

        private int _page;

        /// <summary>
        /// Pin_Sets_Id
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("pin_sets_id")]
        public System.Collections.Generic.List<PinSetsIdResponseBase> Pin_Sets_Id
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
        /// Total_Item
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("total_item")]
        public int Total_Item
        {
            get
            {
                return this._total_item;
            }
            set
            {
                this._total_item = value;
            }
        }

        /// <summary>
        /// Total_Page
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("total_page")]
        public int Total_Page
        {
            get
            {
                return this._total_page;
            }
            set
            {
                this._total_page = value;
            }
        }

        /// <summary>
        /// Page
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("page")]
        public int Page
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
    }
}
