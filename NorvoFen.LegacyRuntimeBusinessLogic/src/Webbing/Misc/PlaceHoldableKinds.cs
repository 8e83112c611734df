// The project's own kinds of placeholder use of a property (PlaceHoldableAttribute); the articles mark their properties with All.
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc
{
	public enum PlaceHoldableKinds
	{
		All
	}
}
