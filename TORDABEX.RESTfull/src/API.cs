using Newtonsoft.Json;
using TORDABEX.Common.Entities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.SelfHost;

namespace TORDABEX.RESTfull
{
    /// <summary>
    /// Hosts a self-hosted Web API that maps each path segment to a registered callback.
    /// </summary>
    public class API
    {
        private volatile bool close = false;

        /// <summary>
        /// Close the current open API
        /// </summary>
        public void Close() { close = true; }

        /// <summary>
        /// Create a RESTFull API interface
        /// </summary>
        /// <param name="host">The host that will support the API</param>
        /// <param name="responses">List of callbacks for Responses</param>
        /// <param name="rootname">Root name where the API will respond</param>
        public API(string host= "http://localhost:8080", Dictionary<string, Action<Generic>> responses = null, string rootname="api")
        {
            if (responses != null)
            {
                foreach (var q in responses)
                {
                    // Keys are stored lower-cased so lookup is case-insensitive; a later entry
                    // whose key differs only in case replaces the earlier one.
                    if (Responses.ContainsKey(q.Key.ToLower())) Responses.Remove(q.Key.ToLower());
                    Responses.Add(q.Key.ToLower(), q.Value);
                }
            }

            this.Config = new HttpSelfHostConfiguration(host);
            // Mono's self-host keeps a pool thread waiting for each request it may take at once: with the
            // default (100 per processor) the pool runs dry within minutes and the API stops answering.
            this.Config.MaxConcurrentRequests = 4;
            this.AddControllers(rootname);
            using (var server = new HttpSelfHostServer(this.Config))
            {
                server.OpenAsync().Wait();
                // The constructor never returns while the server is open: this loop keeps the
                // using block alive until Close() sets the flag from another thread, and the
                // server is disposed once it exits.
                while (!close)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// List of posible callbacks for responses to the RESTfull API services
        /// </summary>
        private static Dictionary<string, Action<Generic>> Responses = new Dictionary<string, Action<Generic>>();

        internal static HttpContent Response(string myname, Generic input)
        {
            if (Responses.ContainsKey(myname.ToLower()))
            {
                Responses[myname.ToLower()]?.Invoke(input);
                // The callback reports its result by adding a "response" entry to the same input;
                // without one only a fixed confirmation text is returned.
                if (input.ContainsKey("response"))
                {
                    var o = input["response"];
                    // HttpContent is passed through unchanged, a string is sent as plain text, and
                    // any other value is serialized to JSON.
                    if (o is HttpContent) return (HttpContent)o;
                    else if (o.GetType() == typeof(string)) return new StringContent(o.ToString());
                    else return new StringContent(JsonConvert.SerializeObject(o));
                }
                else
                {
                    return new StringContent("Action " + myname + " done");
                }
            }
            else return new StringContent("Action " + myname + " not found");
        }

        internal static object Response(string myname, string data)
        {
            // Outer braces are put around data that has none, so both "a:1" and "{a:1}" parse as
            // the same object.
            return Response(myname, Generic.FromJson(data.StartsWith("{") ? data : "{" + data + "}"));
        }

        private HttpSelfHostConfiguration Config = null;

        /// <summary>
        /// This will add the main AP controller
        /// </summary>
        private void AddControllers(string rootname = "api")
        {
            //First we create a object for the operation
            APIHandler apiHandler = new APIHandler();

            //Now create the route
            Config.Routes.MapHttpRoute(
                name: "TORDABEX.RESTAPI",
                routeTemplate: rootname + "/{controller}/{id}", //Root entry point for the API, holders {controller} and {id}
                defaults: new { id = RouteParameter.Optional },
                constraints: null,
                handler: HttpClientFactory.CreatePipeline(
                    innerHandler: new HttpControllerDispatcher(Config),
                    handlers: new[] { apiHandler })
            );
        }
    }

    public class APIHandler : DelegatingHandler
    {
        /// <summary>
        /// Every request on the route is answered here with status 200, including unknown actions
        /// and failed callbacks; it never reaches the controller dispatcher.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage req, System.Threading.CancellationToken cancellationToken)
        {

            System.Console.WriteLine("Process request");

            var response = new HttpResponseMessage(HttpStatusCode.OK);
            string action = "";
            // The {controller} route segment names the callback to run; without it the action
            // stays empty and reports not found.
            if (req.GetRouteData().Values.ContainsKey("controller")) action = req.GetRouteData().Values["controller"].ToString();

            Generic inputs = new Generic();
            // POST bodies are read as JSON; every other method takes its inputs from the query
            // string.
            if (req.Method == HttpMethod.Post)
            {
               inputs= Generic.FromJson(await req.Content.ReadAsStringAsync());
            }
            else
            {
                foreach (var q in req.GetQueryNameValuePairs())
                {
                    inputs.Add(q.Key, q.Value);
                }
            }

            // A callback exception is logged to the console and replaced by a generic message, so
            // details never reach the client.
            try { 
                response.Content = API.Response(action,inputs);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error executing action " + action + System.Environment.NewLine + ex.ToString());
                response.Content = new StringContent("Error executing action " + action);
            }


            System.Console.WriteLine("Process response");

            return response;
        }
    }

}
