/*
 * URL policy values; only DisAllow, numbered 3, is defined here.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting;

internal enum UrlPolicy : int
{
	DisAllow = 3
}
