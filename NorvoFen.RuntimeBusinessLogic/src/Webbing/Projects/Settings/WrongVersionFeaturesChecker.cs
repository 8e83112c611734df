/*
 * Throws when a loaded project has user management enabled and the current uppercased key's fifth
 * character is not P, M or E. Otherwise it returns silently.
 */
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBusinessLogic.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
	public sealed class WrongVersionFeaturesChecker
	{
		private WebProject att;

		public WrongVersionFeaturesChecker(WebProject project)
		{
			att = project;
		}

		public void Check()
		{
			if(!att.IsLoaded)
			{
				return;
			}

			if(!att.SettingsGeneral.UserManagementDisabled)
			{
				string key = LicenseManager
					.Instance.CurrentKey?.ToUpperInvariant()
				;

				// No key, or a key of four characters or fewer, passes unchecked. For example,
				// "abcdp" becomes "ABCDP", where index 4 is 'P', so it passes.
				if(string.IsNullOrEmpty(key) || key.Length <= 4)
				{
					return;
				}

				const int index = 4;
				if(key[index] is not 'P' and not 'M' and not 'E')
				{
					throw new ZpRuntimeBusinessLogicException("Die Benutzerverwaltung kann nur mit einer Premium-Lizenz von NorvoFen genutzt werden.")
					{
						Data = { ["License key"] = key }
					};
				}
			}
		}
	}
}
