/*
 * Three-way setting for the connection pool guard; Default is 0, so an unset value means Default.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

public enum ConnectionPoolGuardUsage
{
	Default, // 0

	True,

	False
}
