using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{	
	/// <summary>
	/// Describes the states an item can be in.
	/// </summary>
	public enum WorkflowState
	{
		/// <summary>
		/// State not decided yet.
		/// </summary>
		[LocalizableDescription("Str_Description_Unknown", typeof(Resources))]
		Unknown = 0,

		/// <summary>
		/// The item is in editor mode.
		/// </summary>
		[LocalizableDescription("Str_Description_Editing", typeof(Resources))]
		Editing,

		/// <summary>
		/// The item has been forwarded to editor in chief.
		/// </summary>
		[LocalizableDescription("Str_Description_Forwarded", typeof(Resources))]
		Forwarded,

		/// <summary>
		/// The item has been released.
		/// </summary>
		[LocalizableDescription("Str_Description_Released", typeof(Resources))]
		Released,
		
		/// <summary>
		/// The item has been rejected.
		/// </summary>
		[LocalizableDescription("Str_Description_Rejected", typeof(Resources))]
		Rejected
	}
}
