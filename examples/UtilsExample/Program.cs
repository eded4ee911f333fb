/*
 * Prints three values from the app settings, sets up log4net from log4net.config beside the exe,
 * then starts a synchronous and an asynchronous socket server on 127.0.0.1. Both servers get their
 * event handlers before they start listening. A line or end of input then closes both servers, and
 * the stop is logged.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using TORDABEX.Utils;
using TORDABEX.Utils.Configuration;
using TORDABEX.Utils.Log;
using TORDABEX.Utils.Network;
using TORDABEX.Utils.Network.Sockets;

namespace UtilsExample
{
    /// <summary>
    /// Reads the app settings file, logs to the log4net file and runs both socket servers on 127.0.0.1.
    /// Usage: UtilsExample.exe syncPort asyncPort (Enter or end of input stops it).
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            // Exactly two arguments, the sync port and then the async port; any other count exits
            // with 2.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: UtilsExample.exe syncPort asyncPort");
                return 2;
            }

            AppSettingsFile settings = AppSettingsFile.FromAssembly<Program>();
            Console.WriteLine($"MillisecondsToCheckConnection = {settings.MillisecondsToCheckConnection}");
            Console.WriteLine($"MaxAttemptsToCheckConnection = {settings.MaxAttemptsToCheckConnection}");
            Console.WriteLine($"DefaultAuthenticationType = {settings.DefaultAuthenticationType}");

            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            Logger.InitializeLog4Net(Assembly.GetExecutingAssembly(), new FileInfo(Path.Combine(baseDir, "log4net.config")));
            Logger.LogInMilestone(false, null);
            Logger.LogInfo(typeof(Program), "UtilsExample started");

            ISocketServer sync = new SocketServer("127.0.0.1", args[0]);
            ISocketServer async = new SocketServerAsync("127.0.0.1", args[1], new SimpleLogger(typeof(SocketServerAsync), LogLevel.Info));
            // Handlers are attached before listening starts, so the first connection is already
            // reported.
            Watch("sync", sync);
            Watch("async", async);
            sync.Escuchar();
            async.Escuchar();
            Console.WriteLine($"listening: sync on 127.0.0.1:{sync.PuertoDeEscucha}, async on 127.0.0.1:{async.PuertoDeEscucha}");

            // ReadLine returns on Enter or at end of input, and both lead to shutdown.
            Console.ReadLine();
            sync.CerrarTodo();
            async.CerrarTodo();
            Logger.LogInfo(typeof(Program), "UtilsExample stopped");
            return 0;
        }

        /// <summary>
        /// The same name prefixes each event's text on the console and in the log.
        /// </summary>
        private static void Watch(string name, ISocketServer server)
        {
            server.NuevaConexion += client => Report(name, $"connection from {client}");
            server.DatosRecibidos += (client, data) => Report(name, $"{client} sent: {data}");
            server.ConexionTerminada += client => Report(name, $"{client} closed");
        }

        /// <summary>
        /// Writes each event both to the console and to the log4net log.
        /// </summary>
        private static void Report(string name, string text)
        {
            Console.WriteLine($"[{name}] {text}");
            Logger.LogInfo(typeof(Program), $"[{name}] {text}");
        }
    }
}
