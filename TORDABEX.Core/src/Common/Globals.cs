using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TORDABEX.Common.Entities;
using TORDABEX.Utils;

namespace TORDABEX.Common
{
    /// <summary>
    /// Helpers shared by the core and the plug-ins: settings, texts and pictures of the calling
    /// assembly, log and console output, errors gathered in results, and C# snippets compiled and run
    /// at run time.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The plug-in assembly that settings, texts and pictures are read from; when unset, the
        /// program's own.
        /// </summary>
        public static Assembly CallingAssembly = null;

        public static Assembly Me
        {
            get { return CallingAssembly ?? Assembly.GetEntryAssembly() ?? typeof(Globals).Assembly; }
        }

        /// <summary>
        /// Encoding name for reading text files; ToFile writes UTF-8, so files read back unchanged.
        /// </summary>
        public static string DefaultIsoEncoding = "utf-8";

        /// <summary>
        /// The app setting of the calling assembly (its .dll.config), or of the program when no
        /// calling assembly is set; bydef when it has none.
        /// </summary>
        public static string MySetting(string key, string bydef = "")
        {
            var settings = CallingAssembly == null
                ? ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings
                : ConfigurationManager.OpenExeConfiguration(CallingAssembly.Location).AppSettings.Settings;
            return settings[key]?.Value ?? bydef;
        }

        /// <summary>
        /// This machine's first IPv4 address, or 127.0.0.1 when it has none.
        /// </summary>
        public static string MyIP()
        {
            try
            {
                var address = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                if (address != null) return address.ToString();
            }
            catch (SocketException) { }
            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// The text under key in the calling assembly's resources, for the current UI culture; bydef
        /// when there is none.
        /// </summary>
        public static string Traduce(string key, string bydef)
        {
            return GetResource(key) as string ?? bydef;
        }

        /// <summary>
        /// The icon under key in the calling assembly's resources, or embedded as a file named
        /// key.ico; bydef when there is none.
        /// </summary>
        public static Icon GetPic(string key, Icon bydef)
        {
            if (GetResource(key) is Icon icon) return icon;
            var name = Me.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(key + ".ico", StringComparison.OrdinalIgnoreCase));
            if (name == null) return bydef;
            using (var stream = Me.GetManifestResourceStream(name)) return new Icon(stream);
        }

        private static object GetResource(string key)
        {
            foreach (var name in Me.GetManifestResourceNames().Where(n => n.EndsWith(".resources")))
            {
                var value = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), Me).GetObject(key, CultureInfo.CurrentUICulture);
                if (value != null) return value;
            }
            return null;
        }

        /// <summary>
        /// A Guid derived from the text (MD5 of its UTF-8 bytes), the same on every run; Guid.Empty
        /// for no text.
        /// </summary>
        public static Guid GetUIDFromString(string text)
        {
            if (string.IsNullOrEmpty(text)) return Guid.Empty;
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// The colours that Print takes as "leave the console's colours as they are".
        /// </summary>
        public static class MyConsole
        {
            public static ConsoleColor Foreground = ConsoleColor.Black;
            public static ConsoleColor Background = ConsoleColor.Black;

            public static void StateDefaults(ConsoleColor foreground, ConsoleColor background)
            {
                Foreground = foreground;
                Background = background;
            }
        }

        /// <summary>
        /// Writes a line to the console in the given colours, or in the console's own when they are
        /// the stated defaults.
        /// </summary>
        public static void Print(string text, ConsoleColor foreground, ConsoleColor background)
        {
            if (foreground == MyConsole.Foreground && background == MyConsole.Background)
            {
                Console.WriteLine(text);
                return;
            }
            Console.ForegroundColor = foreground;
            Console.BackgroundColor = background;
            Console.WriteLine(text);
            Console.ResetColor();
        }

        /// <summary>
        /// Logs at info level, prefixed by the input's "handle" when it has one.
        /// </summary>
        public static void Log(string message, Generic input)
        {
            var handle = input?.Get("handle", null);
            Logger.LogInfo(typeof(Globals), handle == null ? message : handle + ": " + message);
        }

        /// <summary>
        /// Adds the error to the list of strings under "ERRORS" in result.
        /// </summary>
        public static void IncludeError(string error, Generic result)
        {
            if (!result.ContainsKey("ERRORS")) result.Add("ERRORS", new List<string>());
            ((List<string>)result["ERRORS"]).Add(error);
        }

        /// <summary>
        /// The lines of the logic text with {0}, {1}... replaced by the parameters.
        /// </summary>
        public static List<string> RunLogic(string logic, string[] pars)
        {
            if (pars != null && pars.Length > 0) logic = string.Format(logic, pars);
            return logic.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
        }

        /// <summary>
        /// The types compiled from snippet files, with the file each came from.
        /// </summary>
        public static Dictionary<Type, string> Snippets = new Dictionary<Type, string>();

        /// <summary>
        /// Compiles a C# snippet file (looked for beside the calling assembly when not found as given)
        /// and adds its types to Snippets; an unchanged file is not compiled again.
        /// </summary>
        public static void LoadSnippetsFromFile(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return;
            if (!File.Exists(filename)) filename = RelativeFile(filename);
            var results = Compile(File.ReadAllText(filename));
            if (results.Errors.HasErrors)
            {
                foreach (CompilerError error in results.Errors)
                    if (!error.IsWarning) Print(filename + ": " + error, ConsoleColor.Red, ConsoleColor.Black);
                return;
            }
            foreach (var type in Snippets.Where(s => s.Value == filename).Select(s => s.Key).ToList()) Snippets.Remove(type);
            foreach (var type in results.CompiledAssembly.GetTypes()) Snippets[type] = filename;
        }

        /// <summary>
        /// Runs C# statements with the dictionary as "input" and returns what they return as a
        /// Generic; a bare name such as "Parser.Get" is called with input. Compile and run errors go
        /// to the result's ERRORS.
        /// </summary>
        public static Generic ExecuteCode(string code, Dictionary<string, object> input)
        {
            var result = new Generic();
            if (!code.Contains(";")) code = "return " + code.Trim() + "(input);";
            var usings = new[] { "System", "System.Collections.Generic", "System.Linq", "TORDABEX.Common", "TORDABEX.Common.Entities", "TORDABEX.Core", "TORDABEX.Core.Entities" }
                .Concat(Snippets.Keys.Select(t => t.Namespace).Where(n => n != null)).Distinct();
            var results = Compile(string.Concat(usings.Select(u => "using " + u + ";\n"))
                + "public static class SnippetCode { public static object Run(Dictionary<string, object> input) {\n" + code + "\n} }",
                Snippets.Keys.Select(t => t.Assembly).Distinct().ToArray());
            if (results.Errors.HasErrors)
            {
                foreach (CompilerError error in results.Errors)
                    if (!error.IsWarning) IncludeError(error.ToString(), result);
                return result;
            }
            try
            {
                var value = results.CompiledAssembly.GetType("SnippetCode").GetMethod("Run").Invoke(null, new object[] { input });
                if (value is Generic generic) return generic;
                if (value is Dictionary<string, object> dictionary) return Generic.Of(dictionary);
            }
            catch (TargetInvocationException ex)
            {
                IncludeError(ex.InnerException.ToString(), result);
            }
            return result;
        }

        /// <summary>
        /// Compiles to a file named by the hash of the source and of the snippet assemblies it uses,
        /// in the temporary folder, or loads that file when it is already there. The loaded
        /// assemblies are referenced.
        /// </summary>
        private static CompilerResults Compile(string source, params Assembly[] snippets)
        {
            string hash;
            using (var sha = SHA1.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(source + string.Join(",", snippets.Select(a => a.FullName))))).Replace("-", "");
            var output = Path.Combine(Path.GetTempPath(), "tordabex-snippets", hash + ".dll");
            var results = new CompilerResults(new TempFileCollection());
            if (File.Exists(output))
            {
                results.CompiledAssembly = Assembly.LoadFrom(output);
                return results;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            var parameters = new CompilerParameters { GenerateInMemory = false, OutputAssembly = output };
            parameters.ReferencedAssemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.Location != "" && !a.Location.StartsWith(Path.GetDirectoryName(output)))
                .Concat(snippets)
                .GroupBy(a => a.GetName().Name).Select(g => g.First().Location).ToArray());
            using (var provider = new Microsoft.CSharp.CSharpCodeProvider())
                return provider.CompileAssemblyFromSource(parameters, source);
        }

        /// <summary>
        /// The file name resolved against the calling assembly's folder, or the program's.
        /// </summary>
        public static string RelativeFile(string filename)
        {
            var folder = CallingAssembly == null ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(CallingAssembly.Location);
            return Path.Combine(folder, filename);
        }

        public static bool FileExists(string filename)
        {
            return !string.IsNullOrEmpty(filename) && File.Exists(filename);
        }

        public static bool Matches(string input, string regex)
        {
            return Regex.IsMatch(input, regex);
        }

        public static bool IsNumeric(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        public static string JsonFrom(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// A type that builds itself from JSON (a constructor taking a JToken, as Archetype has) is
        /// made through that constructor; any other is deserialized as usual.
        /// </summary>
        public static List<T> JsonListOf<T>(string json)
        {
            var fromToken = typeof(T).GetConstructor(new[] { typeof(JToken) });
            if (fromToken == null) return JsonConvert.DeserializeObject<List<T>>(json) ?? new List<T>();
            return JArray.Parse(json).Select(token => (T)fromToken.Invoke(new object[] { token })).ToList();
        }

        /// <summary>
        /// The tag of an enum value: its type and name, e.g. "AlarmState.AlarmNew".
        /// </summary>
        public static string EnumTag(Enum value)
        {
            return value.GetType().Name + "." + value;
        }
    }
}
