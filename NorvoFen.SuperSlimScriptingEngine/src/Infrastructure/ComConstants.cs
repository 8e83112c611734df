/*
 * Holds one option bit, value 8, for the option masks that IObjectSafety takes.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal static class ComConstants
    {
        public const int INTERFACE_USES_SECURITY_MANAGER = 0x00000008;
    }
}
