/*
 * Tests for Logger: each level is written to a log4net file, errors and info are forwarded to a
 * host log callback, and many threads logging at once from new source types lose no entry.
 * LogToNewFile writes a log4net config into a fresh temp folder with the pattern "%level
 * %message", so the assertions can match text such as "DEBUG d1". Both tests call it first, so
 * each one reads only its own file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TORDABEX.Utils;
using Xunit;

namespace TORDABEX.Tests.Utils
{
    public class LoggerTests
    {
        [Fact]
        public void WritesEachLevelToTheLog4netFileAndErrorsFlaggedToTheHostLog()
        {
            string logFile = LogToNewFile();
            var hostLog = new List<string>();
            // The callback gets an error flag, a source and a message, and the test keeps the flag
            // and the message; the finally block turns forwarding off and drops the callback.
            Logger.LogInMilestone(true, (isError, where, message) => hostLog.Add($"{isError} {message}"));
            try
            {
                Logger.LogDebug(GetType(), "d1");
                Logger.LogInfo(GetType(), "i1");
                Logger.LogWarning(GetType(), "w1");
                Logger.LogError(GetType(), "e1");
                Logger.LogFatal(GetType(), "f1");
                Logger.LogException(GetType(), new InvalidOperationException("x1", new Exception("inner")));
            }
            finally
            {
                Logger.LogInMilestone(false, null);
            }

            string log = File.ReadAllText(logFile);
            // An exception is logged at FATAL as "Exception: " plus its message, and its inner
            // exception's message appears in the file too.
            foreach (string line in new[] { "DEBUG d1", "INFO i1", "WARN w1", "ERROR e1", "FATAL f1", "FATAL Exception: x1" })
                Assert.Contains(line, log);
            Assert.Contains("Exception: inner", log);
            string source = GetType().ToString();
            // Debug and warning entries do not reach the host log; info arrives as not an error,
            // while error and fatal are flagged, fatal with a "FATAL - " prefix, each after the
            // source type and " - ".
            Assert.Equal(new[] { $"False {source} - i1", $"True {source} - e1", $"True {source} - FATAL - f1" }, hostLog.GetRange(0, 3));
            // Only the start of the exception entry is checked, since more text follows the
            // message.
            Assert.StartsWith($"True {source} - Exception: x1", hostLog[3]);
        }

        [Fact]
        public void LogsFromNewSourcesOnSeveralThreadsAtOnceLoseNoEntry()
        {
            string logFile = LogToNewFile();
            // Up to 20 public types from System's assembly, one per name, so that each source name
            // appears once in the expected lines.
            Type[] sources = typeof(Uri).Assembly.GetExportedTypes().GroupBy(t => t.Name).Select(g => g.First()).Take(20).ToArray();
            foreach (Type source in sources)
            {
                // The barrier releases all 8 threads together, so their first logs from a new
                // source run at the same moment.
                var together = new Barrier(8);
                var threads = Enumerable.Range(0, 8).Select(i => new Thread(() => { together.SignalAndWait(); Logger.LogDebug(source, source.Name + " t" + i); })).ToList();
                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());
            }

            // Every source and thread pair must appear in the file, 8 lines per source.
            string log = File.ReadAllText(logFile);
            foreach (Type source in sources)
                for (int i = 0; i < 8; i++)
                    Assert.Contains($"DEBUG {source.Name} t{i}", log);
        }

        private static string LogToNewFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "loggertests-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string logFile = Path.Combine(dir, "test.log");
            string configFile = Path.Combine(dir, "log4net.config");
            File.WriteAllText(configFile,
                "<log4net><appender name=\"f\" type=\"log4net.Appender.FileAppender\">" +
                $"<file value=\"{logFile}\" /><layout type=\"log4net.Layout.PatternLayout\">" +
                "<conversionPattern value=\"%level %message%newline\" /></layout></appender>" +
                "<root><level value=\"ALL\" /><appender-ref ref=\"f\" /></root></log4net>");
            // Logger is set up again from this file's config, so the entries of each test go to
            // its own new file.
            Logger.InitializeLog4Net(Assembly.GetExecutingAssembly(), new FileInfo(configFile));
            return logFile;
        }
    }
}
