/*
 * Holds the attribute name that requests the texturizer be applied.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Texturizing;

public static class TexturizerKnownAttributeNames
{
	public const string WantApply = "typografische_zeichen";
}
