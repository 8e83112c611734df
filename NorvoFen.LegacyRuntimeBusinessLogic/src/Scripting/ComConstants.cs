/*
 * Holds a single-bit option value named for COM security-manager use.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

internal static class ComConstants
{
	public const int INTERFACE_USES_SECURITY_MANAGER = 8;
}
