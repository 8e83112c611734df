/*
 * URL action policy values; only the disallow value, 3, is declared.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal enum UrlPolicy
    {
        DisAllow = 0x3,
    }
}
