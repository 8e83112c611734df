/*
 * Flags with None as 0; Attributes is the only dependency bit.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;

[Flags]
public enum BundleDependencies
{
    None = 0,
    Attributes = 1
}
