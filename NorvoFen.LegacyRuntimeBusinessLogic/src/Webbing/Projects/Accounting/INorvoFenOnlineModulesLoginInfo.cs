/*
 * Supplies the user name and password for the online modules login.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Accounting
{
	public interface INorvoFenOnlineModulesLoginInfo
	{
		string NorvoFenOnlineModulesUserName { get; }
		string NorvoFenOnlineModulesPassword { get; }
	}
}
