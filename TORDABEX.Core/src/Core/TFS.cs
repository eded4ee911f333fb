/*
 * Reads and writes single text files in a Team Foundation Server version-control repository for
 * the parser layer. Connect builds a project collection from a URL and a user name and password.
 * GetItem, Exists and GetContent turn a slash or backslash path into a "$/"-rooted server path,
 * then look up or download that one item. Commit finds or creates a workspace named after the
 * machine, maps the file locally when needed, pends an add or edit, can accept local versions on
 * conflicts, and checks in. GetFromTFS and SetToTFS read the connection string, route path and "@"
 * parameters from a Generic input, reach the server through GetTFS, and report problems by adding
 * errors to the result instead of throwing.
 */
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Newtonsoft.Json;
using TORDABEX.Core.Entities;
using TORDABEX.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORDABEX.Common.Entities;
using TORDABEX.Common;

namespace TORDABEX.Core
{
    public class TFS
    {
        /// <summary>
        /// If any step throws, the exception is swallowed and null is returned.
        /// </summary>
        public static TfsTeamProjectCollection Connect(string tfsurl, string user, string password)
        {
            try
            {
                var uri = new Uri(tfsurl);
                System.Threading.Thread.CurrentPrincipal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
                // The user name and password are wrapped as Windows credentials, not basic
                // credentials.
                var credentials = new Microsoft.VisualStudio.Services.Common.VssCredentials(new Microsoft.VisualStudio.Services.Common.WindowsCredential(new System.Net.NetworkCredential(user, password)));
                return new TfsTeamProjectCollection(new Uri(tfsurl), credentials);
            }
            catch
            {
                return null;
            }
        }
        public static bool Exists(TfsTeamProjectCollection tfs, string filepath)
        {
            return GetItem(tfs, filepath) != null;
        }
        /// <summary>
        /// For example, "Folder/Sub/a.txt" gives lastslash 10, name "a.txt" and path "Folder/Sub",
        /// which Path.Combine rejoins with the platform's directory separator. A path with no slash
        /// gives -1, and Substring then throws ArgumentOutOfRangeException.
        /// </summary>
        public static Microsoft.TeamFoundation.VersionControl.Client.Item GetItem(TfsTeamProjectCollection tfs, string filepath)
        {
            filepath = filepath.Replace("\\", "/");
            var lastslash = filepath.LastIndexOf("/");
            var name = filepath.Substring(lastslash).Trim('/');
            var path = filepath.Substring(0, lastslash).Trim('/');
            var combined = Path.Combine(path, name);
            var vcs = tfs.GetService(typeof(VersionControlServer)) as VersionControlServer;
            // RecursionType.None asks for the item itself only. An empty result becomes null,
            // which Exists and GetContent treat as "not there".
            return vcs.GetItems(String.Format("$/{0}", combined), RecursionType.None).Items.FirstOrDefault();
        }
        /// <summary>
        /// Builds the "$/" server path the same way GetItem does and returns true exactly when the
        /// private overload returns a workspace.
        /// </summary>
        public static bool Commit(TfsTeamProjectCollection tfs, string filepath, string content, string comment = "Programatically commited", bool resolveconflicts = false)
        {
            filepath = filepath.Replace("\\", "/");
            var lastslash = filepath.LastIndexOf("/");
            var name = filepath.Substring(lastslash).Trim('/');
            var path = filepath.Substring(0, lastslash).Trim('/');
            var combined = "$/" + Path.Combine(path, name);
            var vcs = tfs.GetService(typeof(VersionControlServer)) as VersionControlServer;
            Workspace ws = Commit(vcs, Environment.MachineName, combined, content, comment, resolveconflicts);
            if (ws == null) return false;
            return true;
        }
        /// <summary>
        /// The workspace is looked up by name and by the server's authorized user. A failed lookup
        /// is only logged, and CreateWorkspace is tried next. The method returns null on any
        /// failure. An empty serverfilepath skips all file work and returns the workspace.
        /// </summary>
        private static Workspace Commit(VersionControlServer vcs, string workspace, string serverfilepath = "", string content = null, string comment = "Programatically commited", bool resolveconflicts = false)
        {
            Workspace ws = null;
            try
            {
                ws = vcs.GetWorkspace(workspace, vcs.AuthorizedUser);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(typeof(TFS), ex.ToString());
            }
            try
            {
                if (ws == null)
                {
                    ws = vcs.CreateWorkspace(workspace);
                }
                if (ws == null)
                {
                    Logger.LogFatal(typeof(TFS), "Impossible to get TFS workspace; commit failed");
                    return null;
                }
                serverfilepath = serverfilepath.Replace("\\", "/");
                if (serverfilepath != "")
                {
                    var localpath = ws.TryGetLocalItemForServerItem(serverfilepath);
                    if (localpath == null)
                    {
                        // No mapping covers the item (a new workspace has none), so it is mapped to
                        // a file of its own under the temporary folder.
                        localpath = Path.Combine(Path.GetTempPath(), workspace, Guid.NewGuid().ToString("N"), Path.GetFileName(serverfilepath));
                        // The per-call GUID folder must exist before the file is written there.
                        Directory.CreateDirectory(Path.GetDirectoryName(localpath));
                        ws.Map(serverfilepath, localpath);
                    }
                    // ItemType.Any counts a folder at that path as existing too.
                    var exists = vcs.ServerItemExists(serverfilepath, ItemType.Any);
                    if (!exists)
                    {
                        // For a new item the content is written before PendAdd, so the add carries
                        // it. With null content, whatever file is already at localpath is added.
                        if (content != null) File.WriteAllText(localpath, content);
                        ws.Map(serverfilepath, localpath);
                        ws.PendAdd(localpath);
                    }
                    else
                    {
                        // The edit is pended before the file is overwritten. No Get is done first,
                        // so the local copy is replaced wholesale by content.
                        ws.PendEdit(localpath);
                        if (content != null) File.WriteAllText(localpath, content);
                    }
                    Conflict[] conflicts = ws.QueryConflicts(new string[] { localpath }, true);
                    // Without resolveconflicts any conflict leaves the change pending and nothing is
                    // checked in, so the commit fails.
                    if (!resolveconflicts && conflicts.Count() > 0)
                    {
                        return null;
                    }
                    // Only reached with no conflicts or with resolveconflicts set. AcceptYours
                    // keeps the local file written above.
                    foreach (Conflict c in conflicts)
                    {
                        c.Resolution = Resolution.AcceptYours;
                        ws.ResolveConflict(c);
                    }
                    // GetPendingChanges returns every pending change in the workspace, not just
                    // this file, so any other changes pending there are checked in under the same
                    // comment.
                    var pendingChanges = ws.GetPendingChanges();
                    // When nothing is pending, no check-in happens, yet the workspace is still
                    // returned and the public Commit reports true.
                    if (pendingChanges.Count() > 0) ws.CheckIn(pendingChanges, comment);
                }
            }
            catch (Exception ex)
            {
                Globals.Print(ex.ToString(), ConsoleColor.Black, ConsoleColor.Black);
                // Any exception ends in null, which the public Commit turns into false.
                Logger.LogError(typeof(TFS), ex.ToString());
                return null;
            }
            return ws;
        }
        /// <summary>
        /// Returns "" when the item is not found, so a missing file and an empty file give the same
        /// result. The text is decoded as UTF-8.
        /// </summary>
        public static string GetContent(TfsTeamProjectCollection tfs, string filepath)
        {
            var str = "";
            var item = GetItem(tfs, filepath);
            if (item == null) return str;
            using (var stream = item.DownloadFile())
            {
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    str = sr.ReadToEnd();
                }
            }
            return str;
        }
        /// <summary>
        /// Opens a connection for this one read and disposes it afterwards.
        /// </summary>
        public static string GetContent(string tfsurl, string filepath, string user, string password)
        {
            var str = "";
            using (TfsTeamProjectCollection tfs = Connect(tfsurl, user, password))
            {
                str = GetContent(tfs, filepath);
            }
            return str;
        }
        public static TfsTeamProjectCollection GetTFS(
            List<KeyValuePair<string,string>> parameters, 
            ParserInstance _this,
            Generic result)
        {
            var connectTo = _this.ConnectionString.Trim('/');
            var routePath = _this.RoutePath.Trim('/');
            foreach (var item in parameters)
            {
                // A duplicated key is reported once per occurrence but does not stop the call. The
                // first occurrence's value wins, because its placeholder is already gone when
                // later ones are checked.
                var count = parameters.Count(x => x.Key == item.Key);
                if (count > 1)
                {
                    Globals.IncludeError($"El parámetro @{item.Key} esta replicado {count} veces.", result);
                }
                if (connectTo.Contains("@" + item.Key))
                    connectTo = connectTo.Replace("@" + item.Key, item.Value);
                if (routePath.Contains("@" + item.Key))
                    routePath = routePath.Replace("@" + item.Key, item.Value);
            }
            // FirstOrDefault on a KeyValuePair yields the default pair when the key is absent, so
            // a missing tfsuser or tfspass passes null to Connect.
            string user = parameters.Where(x => x.Key == "tfsuser").FirstOrDefault().Value;
            string password = parameters.Where(x => x.Key == "tfspass").FirstOrDefault().Value;
            return TFS.Connect(connectTo, user, password);
        }
        /// <summary>
        /// Returns the file text, or "" after adding an error to result. A missing "parameters" or
        /// "this" entry falls back to an empty list or a new ParserInstance.
        /// </summary>
        public static string GetFromTFS(
            Generic input, 
            Generic result,
            bool mustexist = false)
        {
            try
            {
                List<KeyValuePair<string, string>> parameters = (List<KeyValuePair<string, string>>)(input.Get("parameters",
                    new List<KeyValuePair<string, string>>()));
                ParserInstance _this = (ParserInstance)(input.Get("this", new ParserInstance()));
                var connectTo = _this.ConnectionString.Trim('/');
                var routePath = _this.RoutePath.Trim('/');
                // Duplicate keys are reported here and again inside GetTFS, so each appears twice
                // in result.
                foreach (var item in parameters)
                {
                    var count = parameters.Count(x => x.Key == item.Key);
                    if (count > 1)
                    {
                        Globals.IncludeError($"El parámetro @{item.Key} esta replicado {count} veces.", result);
                    }
                    if (connectTo.Contains("@" + item.Key))
                        connectTo = connectTo.Replace("@" + item.Key, item.Value);
                    if (routePath.Contains("@" + item.Key))
                        routePath = routePath.Replace("@" + item.Key, item.Value);
                }

                var tfs = GetTFS(parameters, _this, result);
                // Without mustexist, a missing file is not an error: GetContent simply returns "".
                if (mustexist && !Exists(tfs, routePath))
                {
                    Globals.IncludeError("El archivo " + routePath + " no existe.", result);
                }
                else
                {
                    try
                    {
                        return GetContent(tfs, routePath);
                    }
                    catch (Exception ex)
                    {
                        Globals.IncludeError(ex.ToString(), result);
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.IncludeError(ex.ToString(), result);
            }
            return "";
        }
        /// <summary>
        /// Substitutes route parameters like GetFromTFS and commits content to the resulting path.
        /// Any failure, including a false return from Commit, is only recorded in result.
        /// </summary>
        public static void SetToTFS(
            Generic input,
            Generic result,
            string content)
        {
            // This read of input sits outside the try, so an exception from it reaches the caller.
            List<KeyValuePair<string, string>> parameters = (List<KeyValuePair<string, string>>)(input.Get("parameters",
                    new List<KeyValuePair<string, string>>()));
            ParserInstance _this = (ParserInstance)(input.Get("this", new ParserInstance()));
            try
            {
                var connectTo = _this.ConnectionString.Trim('/');
                var routePath = _this.RoutePath.Trim('/');
                foreach (var item in parameters)
                {
                    var count = parameters.Count(x => x.Key == item.Key);
                    if (count > 1)
                    {
                        Globals.IncludeError($"El parámetro @{item.Key} esta replicado {count} veces.", result);
                    }
                    if (connectTo.Contains("@" + item.Key))
                        connectTo = connectTo.Replace("@" + item.Key, item.Value);
                    if (routePath.Contains("@" + item.Key))
                        routePath = routePath.Replace("@" + item.Key, item.Value);
                }

                var tfs = GetTFS(parameters, _this, result);
                try
                {
                    // Commit is called with default comment and resolveconflicts false, so an
                    // unresolved conflict fails here.
                    if (!Commit(tfs, routePath, content))
                    {
                        Globals.IncludeError("SetToTFS fails", result);
                    }
                }
                catch (Exception ex)
                {
                    Globals.IncludeError(ex.ToString(), result);
                }
            }
            catch (Exception ex)
            {
                Globals.IncludeError(ex.ToString(), result);
            }
        }
    }
}
