/*
 * Wraps a ListOutboundRouteRequestBase body as the single JSON member "request", and is marked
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
    public class ListOutboundRouteRequest
    {
        private ListOutboundRouteRequestBase _request;

        [JsonProperty("request")]
        public ListOutboundRouteRequestBase request
        {
            get { return _request; }
            set { _request = value; }
        }

        public ListOutboundRouteRequest()
        {
            // The backing field is null whenever the constructor runs, so a fresh instance always
            // carries an empty body and "request" serializes as an object rather than null.
            if (request == null)
            {
                request = new ListOutboundRouteRequestBase();
            }
        }
    }
}
