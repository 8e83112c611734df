using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Downloading;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;

/// <summary>
/// Interface for layouts. Used for displaying in GUI.
/// </summary>
public interface ILayout
{
	/// <summary>
	/// Returns true if the AYOUT IS PROTECTED FOR EDITING
	/// </summary>
	bool IsProtected { get; }

	/// <summary>
	/// Gets the feature priority.
	/// </summary>
	int FeaturePriority { get; }

	/// <summary>
	/// Gets the name of the layout.
	/// </summary>
	string LayoutName { get; }

	/// <summary>
	/// The folder name of the layout where its work and default files are stored.
	/// </summary>
	string LayoutFolderName { get; }

	/// <summary>
	/// The layout ID of the layout.
	/// </summary>
	string ID { get; }
}
