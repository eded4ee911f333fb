// Stand-in for Microsoft.TeamFoundation.VersionControl.Client: the server is a local folder. Workspaces
// map server paths to local files, pend adds and edits, report as conflicts the items that changed on
// the server since they were pended, and check in by copying the files into the folder; each check-in
// is appended (number, user, date, comment, items) to the file <folder>.changesets.log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum ItemType { Any, Folder, File }

    public enum RecursionType { None }

    public enum Resolution { None, AcceptYours }

    public class Item
    {
        private readonly string localPath;

        internal Item(string serverItem, string localPath)
        {
            ServerItem = serverItem;
            this.localPath = localPath;
        }

        public string ServerItem { get; }

        public Stream DownloadFile()
        {
            return new MemoryStream(File.ReadAllBytes(localPath));
        }
    }

    public class ItemSet
    {
        internal ItemSet(Item[] items)
        {
            Items = items;
        }

        public Item[] Items { get; }
    }

    public class PendingChange
    {
        internal PendingChange(string serverItem, string localItem, string baseHash)
        {
            ServerItem = serverItem;
            LocalItem = localItem;
            BaseHash = baseHash;
        }

        public string ServerItem { get; }
        public string LocalItem { get; }
        /// <summary>Hash of the server file when the change was pended (null: it did not exist).</summary>
        internal string BaseHash;
    }

    public class Conflict
    {
        internal Conflict(PendingChange change)
        {
            Change = change;
        }

        internal PendingChange Change { get; }
        public string ServerItem { get { return Change.ServerItem; } }
        public string LocalItem { get { return Change.LocalItem; } }
        public Resolution Resolution { get; set; }
    }

    public class VersionControlServer
    {
        private static readonly Dictionary<string, Workspace> Workspaces = new Dictionary<string, Workspace>(StringComparer.OrdinalIgnoreCase);
        private readonly string folder;

        internal VersionControlServer(string folder, string user)
        {
            this.folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            AuthorizedUser = user;
        }

        public string AuthorizedUser { get; }

        /// <summary>"$/a\b.txt", "$/a/b.txt" and "a/b.txt" all name the server item "$/a/b.txt".</summary>
        internal static string Normalize(string serverItem)
        {
            return "$/" + serverItem.Replace('\\', '/').TrimStart('$').Trim('/');
        }

        internal string PathOf(string serverItem)
        {
            string relative = Normalize(serverItem).Substring(2);
            return relative == "" ? folder : Path.Combine(folder, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        internal string HashOf(string serverItem)
        {
            string path = PathOf(serverItem);
            if (!File.Exists(path)) return null;
            using (var sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(File.ReadAllBytes(path)));
        }

        /// <summary>The item itself, when it exists.</summary>
        public ItemSet GetItems(string path, RecursionType recursion)
        {
            string local = PathOf(path);
            bool exists = File.Exists(local) || Directory.Exists(local);
            return new ItemSet(exists ? new[] { new Item(Normalize(path), local) } : new Item[0]);
        }

        public bool ServerItemExists(string path, ItemType itemType)
        {
            string local = PathOf(path);
            return (itemType != ItemType.Folder && File.Exists(local)) || (itemType != ItemType.File && Directory.Exists(local));
        }

        /// <summary>Null when this server has no workspace of that name and owner.</summary>
        public Workspace GetWorkspace(string workspaceName, string workspaceOwner)
        {
            lock (Workspaces)
            {
                Workspaces.TryGetValue(folder + "|" + workspaceName + "|" + workspaceOwner, out Workspace workspace);
                return workspace;
            }
        }

        /// <summary>A new workspace maps $/ to a new folder under the temporary folder.</summary>
        public Workspace CreateWorkspace(string name)
        {
            string local = Path.Combine(Path.GetTempPath(), "TfsWorkspaces", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(local);
            var workspace = new Workspace(this, name, local);
            lock (Workspaces) Workspaces[folder + "|" + name + "|" + AuthorizedUser] = workspace;
            return workspace;
        }

        internal int CheckIn(IEnumerable<PendingChange> changes, string comment)
        {
            string log = folder + ".changesets.log";
            int number = File.Exists(log) ? File.ReadAllLines(log).Length + 1 : 1;
            foreach (var change in changes)
            {
                string target = PathOf(change.ServerItem);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(change.LocalItem, target, true);
            }
            File.AppendAllText(log, string.Join("\t", number, AuthorizedUser, DateTime.UtcNow.ToString("s"),
                comment.Replace('\t', ' ').Replace('\n', ' '), string.Join(" ", changes.Select(c => c.ServerItem))) + Environment.NewLine);
            return number;
        }
    }

    public class Workspace
    {
        private readonly VersionControlServer server;
        private readonly Dictionary<string, string> mappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<PendingChange> pending = new List<PendingChange>();

        internal Workspace(VersionControlServer server, string name, string localRoot)
        {
            this.server = server;
            Name = name;
            mappings["$/"] = Path.GetFullPath(localRoot);
        }

        public string Name { get; }

        /// <summary>
        /// The local path of a server item under the closest mapping, its folder made ready as a get of
        /// the folder would; null when no mapping covers it.
        /// </summary>
        public string TryGetLocalItemForServerItem(string serverItem)
        {
            serverItem = VersionControlServer.Normalize(serverItem);
            var map = mappings.Where(m => serverItem == m.Key || serverItem.StartsWith(m.Key.TrimEnd('/') + "/"))
                .OrderByDescending(m => m.Key.Length).FirstOrDefault();
            if (map.Key == null) return null;
            string rest = serverItem.Substring(map.Key.Length).Trim('/');
            string local = rest == "" ? map.Value : Path.Combine(map.Value, rest.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            return local;
        }

        public void Map(string serverItem, string localItem)
        {
            mappings[VersionControlServer.Normalize(serverItem)] = Path.GetFullPath(localItem);
        }

        public int PendAdd(string path)
        {
            return Pend(path);
        }

        public int PendEdit(string path)
        {
            return Pend(path);
        }

        private int Pend(string localItem)
        {
            localItem = Path.GetFullPath(localItem);
            var map = mappings.Where(m => localItem == m.Value || localItem.StartsWith(m.Value + Path.DirectorySeparatorChar))
                .OrderByDescending(m => m.Value.Length).FirstOrDefault();
            if (map.Key == null) return 0;
            string serverItem = VersionControlServer.Normalize(map.Key + "/" + localItem.Substring(map.Value.Length).Replace(Path.DirectorySeparatorChar, '/'));
            pending.RemoveAll(p => p.ServerItem == serverItem);
            pending.Add(new PendingChange(serverItem, localItem, server.HashOf(serverItem)));
            return 1;
        }

        /// <summary>Pended items under the given paths whose server file changed after they were pended.</summary>
        public Conflict[] QueryConflicts(string[] pathFilters, bool recursive)
        {
            var filters = pathFilters.Select(Path.GetFullPath).ToList();
            return pending.Where(p => filters.Any(f => p.LocalItem == f || (recursive && p.LocalItem.StartsWith(f + Path.DirectorySeparatorChar))))
                .Where(p => server.HashOf(p.ServerItem) != p.BaseHash)
                .Select(p => new Conflict(p)).ToArray();
        }

        /// <summary>AcceptYours keeps the local content: the server's current version becomes the base.</summary>
        public void ResolveConflict(Conflict conflict)
        {
            if (conflict.Resolution == Resolution.AcceptYours)
                conflict.Change.BaseHash = server.HashOf(conflict.ServerItem);
        }

        public PendingChange[] GetPendingChanges()
        {
            return pending.ToArray();
        }

        /// <summary>Refused while one of the changes is in conflict; returns the changeset number.</summary>
        public int CheckIn(PendingChange[] changes, string comment)
        {
            if (changes.Any(c => server.HashOf(c.ServerItem) != c.BaseHash))
                throw new InvalidOperationException("TF10141: resolve the conflicts before checking in");
            int number = server.CheckIn(changes, comment);
            pending.RemoveAll(changes.Contains);
            return number;
        }
    }
}
