/*
 * Public interface with Start, End and CallMethod, which takes a PBXCommands value and an optional
 * search string that defaults to empty.
 */
using TORDABEX.Intercom.API.Definitions;

namespace TORDABEX.Intercom.API.Interfaces
{
    public interface IGrandStreamManager
    {
        void Start();
        void End();
        void CallMethod(PBXCommands _pbxCommands, string _paramSearchItem = "");
    }
}
