/*
 * Callback that receives an ImportNotifyInfo as a project import reports progress.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;

public delegate void ImportProgressAction( ImportNotifyInfo notifyInfo );
