using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;

/// <summary>
/// Extensions for <see cref="ISymlinkableEntity"/> and related.
/// </summary>
public static class EntitySymlinkExtensions
{
	/// <summary>
	/// Returns a new <see cref="StoreInformation"/> for mass optimizing prerequisites.
	/// </summary>
	public static StoreInformation ConfigureForMassSymlinkOperations(this StoreInformation storeInformation, bool isOrderPositionOrVisibilityOnly)
	{
		// Changes the passed instance and returns it. All four checks are always switched off, and
		// only the order/visibility flag comes from the caller.
		storeInformation.SymlinkRelated.EnableSymlinkDependencyChecking = false;
		storeInformation.SymlinkRelated.WantTriggerSymlinkDependencyChecking = false;
		storeInformation.SymlinkRelated.WantFontUsageChecking = false;
		storeInformation.SymlinkRelated.WantProjectColorCollecting = false;
		storeInformation.SymlinkRelated.IsOrderPositionOrVisibilityOnly = isOrderPositionOrVisibilityOnly;

		return storeInformation;
	}
}
