/*
 * Callback reporting upload progress as a NotifyInfo object instead of plain text.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import
{
	public delegate void UploadProgressAction(NotifyInfo notifyInfo);
}
