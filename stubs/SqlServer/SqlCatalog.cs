// Stand-in for Microsoft SQL Server: runs no SQL. It appends each statement it receives to the record file,
// keeps the names of the databases, logins, users, tables, views and functions that statements create or
// drop, answers the existence checks on master's sysdatabases and syslogins and on
// INFORMATION_SCHEMA.TABLES from those names, and answers the rest as done (INSERTs count one row each).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServer
{
    public class SqlCatalog
    {
        private static readonly Regex Existence = new Regex(@"^\s*SELECT\s+(\w+)\s+FROM\s+master\.dbo\.sys(database|login)s\b", RegexOptions.IgnoreCase);
        private static readonly Regex IfNotExists = new Regex(@"^\s*IF\s*\(\s*NOT\s+EXISTS\s*\(.*?INFORMATION_SCHEMA\.TABLES\b.*?TABLE_NAME\s*=\s*'([^']+)'", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Change = new Regex(@"\b(CREATE\s+OR\s+ALTER|CREATE|DROP)\s+(DATABASE|LOGIN|USER|TABLE|VIEW|FUNCTION)\s+(?:IF\s+EXISTS\s+)?(?:\[?\w+\]?\.)*\[?(\w+)\]?", RegexOptions.IgnoreCase);
        private static readonly Regex Use = new Regex(@"\bUSE\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
        private static readonly Regex Insert = new Regex(@"\bINSERT\s+INTO\b", RegexOptions.IgnoreCase);
        private readonly object _lock = new object();
        private readonly string _recordPath;
        private readonly Dictionary<string, HashSet<string>> _names = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        public SqlCatalog(string recordPath)
        {
            _recordPath = recordPath;
        }

        /// <summary>kind is DATABASE, LOGIN, USER, TABLE, VIEW or FUNCTION; names compare without case, as SQL Server's default collation does.</summary>
        public bool Exists(string kind, string name)
        {
            lock (_lock)
            {
                return Names(kind).Contains(name);
            }
        }

        public void Execute(string sql, IDictionary<string, object> parameters, string user, ref string database, Tokens reply)
        {
            string values = parameters == null ? "" : ": " + string.Join(", ", parameters.Select(p => p.Key + " = " + (p.Value == null ? "NULL" : "'" + p.Value + "'")));
            Record("-- " + (parameters == null ? "batch" : "rpc sp_executesql") + " (" + user + ", " + database + ")" + values, sql);
            lock (_lock)
            {
                Match match = Existence.Match(sql);
                if (match.Success)
                {
                    string name = (parameters?.Values.OfType<string>().FirstOrDefault() ?? "").Trim('[', ']');
                    reply.Rows(match.Groups[1].Value, Names(match.Groups[2].Value).Where(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)).ToArray());
                    return;
                }
                match = IfNotExists.Match(sql);
                if (match.Success && Names("TABLE").Contains(match.Groups[1].Value))
                {
                    return;
                }
                foreach (Match use in Use.Matches(sql))
                {
                    database = use.Groups[1].Value;
                }
                foreach (Match change in Change.Matches(sql))
                {
                    HashSet<string> names = Names(change.Groups[2].Value);
                    string verb = change.Groups[1].Value.ToUpperInvariant(), name = change.Groups[3].Value;
                    if (verb == "DROP")
                    {
                        names.Remove(name);
                    }
                    else if (!names.Add(name) && verb == "CREATE")
                    {
                        reply.Error(2714, 16, "There is already an object named '" + name + "' in the database.");
                        return;
                    }
                }
                reply.Count = Insert.Matches(sql).Count;
            }
        }

        /// <summary>Appends the header line and the statement, closed by GO, to the record file.</summary>
        public void Record(string header, string sql)
        {
            lock (_lock)
            {
                File.AppendAllText(_recordPath, header + Environment.NewLine + (sql == null ? "" : sql.Trim() + Environment.NewLine + "GO" + Environment.NewLine));
            }
        }

        private HashSet<string> Names(string kind)
        {
            HashSet<string> names;
            if (!_names.TryGetValue(kind, out names))
            {
                _names[kind] = names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
            return names;
        }
    }
}
