/*
 * Lists three connection kinds, valued 0 to 2 in declaration order.
 */
namespace TORDABEX.Intercom.API.Definitions
{
    public enum PBXKindConnections
    {
        LAN,
        WAN,
        DOMAIN
    }
}
