/*
 * Tests for the REST API host, which routes "/api/<name>" to a callback by name and answers with
 * the callback's "response". One API with four callbacks is started lazily on a free loopback port
 * and shared by every test through Url; WaitFor polls "/api/ping" until it answers. FreePort and
 * WaitFor are internal so that the socket server tests can also use FreePort to pick their ports.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TORDABEX.Common.Entities;
using TORDABEX.RESTfull;
using Xunit;

namespace TORDABEX.Tests.RESTfull
{
    public class APITests
    {
        /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
        internal static int FreePort()
        {
            // Port 0 asks the OS for a free port; it is read from the bound endpoint and then
            // released for the caller to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Waits until the API under the URL answers.</summary>
        internal static void WaitFor(string url)
        {
            using (var client = new HttpClient())
            {
                // Up to 300 tries 100 ms apart, about 30 seconds, before a TimeoutException naming
                // the URL.
                for (int i = 0; i < 300; i++)
                {
                    try
                    {
                        client.GetStringAsync(url + "/api/ping").Wait();
                        return;
                    }
                    catch (AggregateException)
                    {
                        // A refused connection surfaces as an AggregateException from Wait, so
                        // only that is retried; any other exception propagates at once.
                        Thread.Sleep(100);
                    }
                }
            }
            throw new TimeoutException(url);
        }

        /// <summary>One API for the tests, on a free port of 127.0.0.1, with the tests' callbacks.</summary>
        private static readonly Lazy<string> Url = new Lazy<string>(() =>
        {
            string url = "http://127.0.0.1:" + FreePort();
            // Each callback gets the request input as a Generic and writes its answer under
            // "response"; "quiet" writes nothing and "boom" throws, which give the fixed texts
            // checked in the second test.
            var responses = new Dictionary<string, Action<Generic>>
            {
                { "Hello", input => input.Add("response", "Hello " + input.Get("name")) },
                { "sum", input => input.Add("response", new Generic().Add("sum", (long)input.Get("a") + (long)input.Get("b"))) },
                { "quiet", input => { } },
                { "boom", input => { throw new InvalidOperationException(); } }
            };
            // The API serves from its constructor, so a program runs it in a thread of its own.
            new Thread(() => new API(url, responses, "api")) { IsBackground = true }.Start();
            // The Lazy value is returned only once the API answers, so no test can reach it before
            // it is serving.
            WaitFor(url);
            return url;
        });

        private static string Post(HttpClient client, string url, string json)
        {
            // Blocks on both the post and the read of its body, and returns the body whatever the
            // status code.
            return client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void AGetReachesItsCallbackWithTheQueryAndAPostWithTheJsonBody()
        {
            string url = Url.Value;
            using (var client = new HttpClient())
            {
                // Names are matched without regard to case.
                Assert.Equal("Hello Ann", client.GetStringAsync(url + "/api/hello?name=Ann").Result);
                // The JSON numbers arrive as long, which the casts in "sum" need; 2 + 3 gives a
                // Generic that comes back serialised as {"sum":5}.
                Assert.Equal("{\"sum\":5}", Post(client, url + "/api/SUM", "{\"a\":2,\"b\":3}"));
            }
        }

        [Fact]
        public void NoResponseAnUnknownNameAndAFailingCallbackAnswerTheirFixedTexts()
        {
            string url = Url.Value;
            using (var client = new HttpClient())
            {
                // A callback that sets no response, an unknown name and a callback that throws
                // each get a fixed text that names the action.
                Assert.Equal("Action quiet done", Post(client, url + "/api/quiet", "{}"));
                Assert.Equal("Action nothing not found", client.GetStringAsync(url + "/api/nothing").Result);
                Assert.Equal("Error executing action boom", Post(client, url + "/api/boom", "{}"));
            }
        }
    }
}
