/*
 * Four log severity levels, numbered 0 (Debug) to 3 (Fatal).
 */
namespace TORDABEX.Utils.Log
{
    public enum LogLevel
    {
        Debug,
        Info,
        Error,
        Fatal
    } ;
}
