/*
 * Callback that receives a CreateNotifyInfo as project creation reports progress.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;

public delegate void CreateProgressAction( CreateNotifyInfo notifyInfo );
