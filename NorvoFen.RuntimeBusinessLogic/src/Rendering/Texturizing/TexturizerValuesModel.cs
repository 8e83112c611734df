/*
 * Carries the single texturizer on/off flag, which is false unless set.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Texturizing;

public sealed class TexturizerValuesModel
{
    public bool WantApply { get; set; } = false;
}
