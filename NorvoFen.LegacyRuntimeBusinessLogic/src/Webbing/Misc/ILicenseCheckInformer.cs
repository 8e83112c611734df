/*
 * Single-method contract for a license check tied to page count.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

public interface ILicenseCheckInformer
{
	void CheckInformHasModuleLicenseCodePageCount();
}
