using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBase.Properties;

namespace NorvoFen.RuntimeBase.Code.AppHost {
	/// <summary>
	/// Some kind of behaviour.
	/// </summary>
	public enum StartupBehaviour {
		/// <summary>
		/// Don't do anything.
		/// </summary>
		[LocalizableDescription("SR_StartupBehaviour_DoNothing", typeof(Resources))]
		DoNothing,
		/// <summary>
		/// Load the project that was loaded latest.
		/// </summary>
		[LocalizableDescription("SR_StartupBehaviour_LoadLastProject", typeof(Resources))]
		LoadLastProject,
		/// <summary>
		/// Show a startup center.
		/// </summary>
		[LocalizableDescription("SR_StartupBehaviour_ShowStartupCenter", typeof(Resources))]
		ShowStartupCenter,
		/// <summary>
		/// Show a form to select/open an existing project.
		/// </summary>
		[LocalizableDescription("SR_StartupBehaviour_ShowProjectOpenForm", typeof(Resources))]
		ShowProjectOpenForm
	}
}
