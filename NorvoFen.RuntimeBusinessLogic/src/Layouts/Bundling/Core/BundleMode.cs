/*
 * Copy or Bundle; Copy is 0 and so the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;

public enum BundleMode
{
    Copy,
    Bundle
}
