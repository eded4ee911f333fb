/*
 * Declares an internal class with no members, placed in this namespace.
 */
namespace TORDABEX.Intercom.API.Definitions
{
    internal class CommonDefinitions
    {

    }
}
