// Stand-in for Microsoft SQL Server (none can run here): mono SqlServer.exe PORT [RECORD_FILE] listens on
// 127.0.0.1:PORT (0 picks a free port) and appends every statement it receives to RECORD_FILE
// (sqlserver-record.sql in the current folder by default). It runs until it is stopped (Ctrl+C).
using System;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new TdsServer(args.Length > 0 ? int.Parse(args[0]) : 1433, args.Length > 1 ? args[1] : "sqlserver-record.sql");
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port + ", recording to " + server.RecordPath);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
