/*
 * Defines the request and response for fetching a paging group. The request sends Action, Cookie
 * and the paginggroup identifier as strings, and the response wraps one PaginggroupBase under the
 * paginggroup key.
 */
using System;
using Newtonsoft.Json;

namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// 获取分组信息请求
    /// </summary>
    [Serializable]
    public class GetPaginggroupRequestBase
    {
        private string _action;

        /// <summary>
        /// 指令类型
        /// </summary>
        [JsonProperty("action")]
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private string _cookie;

        /// <summary>
        /// 唯一编码
        /// </summary>
        [JsonProperty("cookie")]
        public string Cookie
        {
            get { return _cookie; }
            set { _cookie = value; }
        }

        private string _paginggroup;

        /// <summary>
        /// 分组
        /// </summary>
        [JsonProperty("paginggroup")]
        public string Paginggroup
        {
            get { return _paginggroup; }
            set { _paginggroup = value; }
        }
    }

    /// <summary>
    /// 获取分组信息响应
    /// </summary>
    [Serializable]
    public class GetPaginggroupResponseBase
    {
        private PaginggroupBase _paginggroup;

        [JsonProperty("paginggroup")]
        public PaginggroupBase Paginggroup
        {
            get { return _paginggroup; }
            set { _paginggroup = value; }
        }
        /// <summary>
        /// The null check always passes on construction, so Paginggroup starts as an empty
        /// instance. After Json.NET fills the object, it keeps that instance when the key is absent
        /// but becomes null if the payload sends "paginggroup": null.
        /// </summary>
        public GetPaginggroupResponseBase()
        {
            if (Paginggroup == null)
            {
                Paginggroup = new PaginggroupBase();
            }
        }
    }

}
