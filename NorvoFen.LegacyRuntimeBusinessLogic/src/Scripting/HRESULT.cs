/*
 * Standard COM result codes as signed ints; success codes are zero or positive.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

internal enum HRESULT
{
	E_NOINTERFACE = -2147467262,
	E_NOTIMPL = -2147467263,
	S_FALSE = 1,
	S_OK = 0,
	SCRIPT_E_REPORTED = -2147352319,
	TYPE_E_ELEMENTNOTFOUND = -2147319765
}
