// Stand-in for Microsoft.TeamFoundation.Client.TfsTeamProjectCollection: the collection address is a
// file: URI whose local folder holds the server's items ($/a/b.txt is <folder>/a/b.txt).
using System;
using System.IO;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.VisualStudio.Services.Common;

namespace Microsoft.TeamFoundation.Client
{
    public class TfsTeamProjectCollection : IDisposable
    {
        private readonly Uri uri;
        private readonly VssCredentials credentials;

        public TfsTeamProjectCollection(Uri uri, VssCredentials credentials)
        {
            this.uri = uri;
            this.credentials = credentials;
        }

        /// <summary>
        /// Only VersionControlServer is offered. The server folder must exist.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType != typeof(VersionControlServer)) return null;
            if (!uri.IsFile || !Directory.Exists(uri.LocalPath))
                throw new InvalidOperationException("TF30063: no version control server at " + uri);
            string user = credentials?.Windows?.Credentials?.UserName;
            return new VersionControlServer(uri.LocalPath, string.IsNullOrEmpty(user) ? Environment.UserName : user);
        }

        public void Dispose()
        {
        }
    }
}
