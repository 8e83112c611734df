/*
 * Names COM HRESULT codes as signed ints; failure codes have the high bit set, so they are
 * negative.
 */
namespace NorvoFen.RuntimeBusinessLogic.Scripting
    {
    internal enum HRESULT
        {
        TYPE_E_ELEMENTNOTFOUND =-2147319765,
        SCRIPT_E_REPORTED = -2147352319,
        E_NOTIMPL = -2147467263,
        E_NOINTERFACE = -2147467262,
        S_OK = 0,
        S_FALSE = 1
        }
    }
