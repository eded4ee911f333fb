// Stand-in for namespaces of the video-management SDK (the SDK is not served) that the plug-ins import
// and use nothing from: each holds only this marker so that the imports resolve.
namespace VideoOS.Platform.UI
{
    internal static class Marker
    {
    }
}

namespace VideoOS.Platform.Client
{
    internal static class Marker
    {
    }
}

namespace VideoOS.Platform.Config
{
    internal static class Marker
    {
    }
}

namespace VideoOS.Platform.SystemHealthExtension
{
    internal static class Marker
    {
    }
}
