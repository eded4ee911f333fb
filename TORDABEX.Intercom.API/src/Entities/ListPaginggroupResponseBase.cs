/*
 * Receives one page of PaginggroupBase entries plus paging counters from a JSON reply. The
 * constructor sits between the property declarations, but C# gives every field its default before
 * the constructor body runs, so its position changes nothing; it seeds Paginggroup with an empty
 * list so a reply without the "paginggroup" key still leaves an empty collection.
 */
namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// ListPaginggroupResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class ListPaginggroupResponseBase
    {

        private int _page;

        private System.Collections.Generic.List<PaginggroupBase> _paginggroupresponsebase;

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

        /// <summary>
        /// ListPaginggroupResponseBase
        /// </summary>
        public ListPaginggroupResponseBase()
        {
            // The field has no initializer, so this always creates the list; Newtonsoft's default
            // handling adds the reply's items to it, while an explicit "paginggroup": null sets
            // the property to null.
            if (Paginggroup == null)
            {
                Paginggroup = new System.Collections.Generic.List<PaginggroupBase>();
            }
        }

        /// <summary>
        /// Paginggroup
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("paginggroup")]
        public System.Collections.Generic.List<PaginggroupBase> Paginggroup
        {
            get
            {
                return this._paginggroupresponsebase;
            }
            set
            {
                this._paginggroupresponsebase = value;
            }
        }

        /// <summary>
        /// These counters, like Page, stay 0 when missing, and a JSON null in them fails
        /// deserialization.
        /// </summary>
        private int _total_item;

        private int _total_page;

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
    }
}
