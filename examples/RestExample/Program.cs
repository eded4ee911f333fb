using System;
using System.Collections.Generic;
using System.Threading;
using TORDABEX.Common.Entities;
using TORDABEX.RESTfull;

namespace RestExample
{
    /// <summary>
    /// Runs the self-hosted REST API with two callbacks under /api: "hello" answers a GET with the
    /// query's name, "sum" answers a POST with the sum of the JSON body's a and b.
    /// Usage: RestExample.exe URL (e.g. http://127.0.0.1:9121); runs until stopped.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: RestExample.exe URL");
                return 2;
            }

            var responses = new Dictionary<string, Action<Generic>>
            {
                { "hello", input => input.Add("response", "Hello " + input.Get("name", "nobody")) },
                { "sum", input => input.Add("response", new Generic().Add("sum", Convert.ToDouble(input.Get("a", 0)) + Convert.ToDouble(input.Get("b", 0)))) }
            };
            // The API serves from its constructor until it is closed, so it runs in its own thread.
            new Thread(() => new API(args[0], responses, "api")) { IsBackground = true }.Start();
            Console.WriteLine($"serving {args[0]}/api/hello and {args[0]}/api/sum");

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
