/*
 * Wraps a ListPaginggroupRequestBase body as the single JSON member "request", and is marked
 * Serializable; serializing produces an object shaped like {"request": {...}}.
 */
using Newtonsoft.Json;
using System;

#region NAMESPACE REFERENCE

using TORDABEX.Intercom.API.Entities;

#endregion NAMESPACE REFERENCE

namespace TORDABEX.Intercom.API.Classes
{
    [Serializable]
    public class ListPaginggroupRequest
    {
        private ListPaginggroupRequestBase _request;

        [JsonProperty("request")]
        public ListPaginggroupRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ListPaginggroupRequest()
        {
            // The field starts null in every constructor call, so each instance gets an empty body
            // and "request" serializes as an object rather than null.
            if (request == null)
            {
                request = new ListPaginggroupRequestBase();
            }
        }
    }
}
