/*
 * Lists COM status codes as signed 32-bit values, so failures are negative while S_OK and S_FALSE
 * both mean success.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal enum HRESULT
    {
        TYPE_E_ELEMENTNOTFOUND = -2147319765,
        SCRIPT_E_REPORTED = -2147352319,
        E_NOTIMPL = -2147467263,
        E_NOINTERFACE = -2147467262,
        S_OK = 0,
        S_FALSE = 1,
    }
}
