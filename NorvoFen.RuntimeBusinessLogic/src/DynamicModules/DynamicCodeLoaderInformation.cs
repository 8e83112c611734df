/*
 * Request data naming a dynamic module and the version the caller has, with API key, environment
 * details and extra key/value infos.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.DynamicModules
{
	public sealed class DynamicCodeLoaderInformation
	{
		public InfoValue[] AdditionalInfos { get; set; }

		public string ApiKey { get; set; }

		public SafeApplicationEnvironmentInformation EnvironmentInfo { get; set; }

		public DateTime HaveVersionDate { get; set; }

		public string HaveVersionNumber { get; set; }

		public string ModuleName { get; set; }
	}
}
