// The project's own kinds of inspection of a property (InspectableAttribute); the articles mark their properties with AlwaysInspected.
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc
{
	public enum InspectionKind
	{
		AlwaysInspected
	}
}
