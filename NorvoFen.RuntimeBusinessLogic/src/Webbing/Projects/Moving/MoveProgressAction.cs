/*
 * Callback that receives a text message as a project move reports progress.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;

public delegate void MoveProgressAction( string msg );
