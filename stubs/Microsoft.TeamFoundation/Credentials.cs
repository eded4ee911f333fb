// Stand-in for Microsoft.VisualStudio.Services.Common (VssCredentials, WindowsCredential): holds the
// network credential that the TFS stand-in names as the authorized user. Nothing is authenticated.
using System.Net;

namespace Microsoft.VisualStudio.Services.Common
{
    public class WindowsCredential
    {
        public WindowsCredential(NetworkCredential credentials)
        {
            Credentials = credentials;
        }

        public NetworkCredential Credentials { get; }
    }

    public class VssCredentials
    {
        public VssCredentials(WindowsCredential windowsCredential)
        {
            Windows = windowsCredential;
        }

        public WindowsCredential Windows { get; }
    }
}
