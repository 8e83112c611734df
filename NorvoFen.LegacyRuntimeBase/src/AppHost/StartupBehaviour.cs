using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBase.Properties;

namespace NorvoFen.LegacyRuntimeBase.AppHost
{
	/// <summary>
	///	Describes the win-client startup behaviour
	/// </summary>
	public enum StartupBehaviour
	{
		/// <summary>
		///	Nothing
		/// </summary>
		[LocalizableDescription("SR_StartupBehaviour_DoNothing", typeof(Resources))]
		DoNothing = 0,
		/// <summary>
		///	Loads the last opened project
		/// </summary>
		[LocalizableDescription("SR_StartupBehaviour_LoadLastProject", typeof(Resources))]
		LoadLastProject = 1,
		/// <summary>
		///	Show create project form
		/// </summary>
		[LocalizableDescription("SR_StartupBehaviour_ShowCreateProjectForm", typeof(Resources))]
		ShowCreateProjectForm = 2,
	}
}
