/*
 * Holds an editing mode with PreviousSelf and EditingOwnerUnique strings.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Editing;

public interface IEditingModeCapable
{
	EditingMode EditingMode { get; set; }

	string PreviousSelf { get; set; }
		string EditingOwnerUnique { get; set; }

}
