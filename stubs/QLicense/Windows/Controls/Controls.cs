// Stand-in for QLicense's QLicense.Windows.Controls namespace (the licence library's forms, not
// served): 003's GenericLicenseEntity imports the namespace and uses none of its members, so it holds
// only this marker.
namespace QLicense.Windows.Controls
{
    internal static class Controls
    {
    }
}
