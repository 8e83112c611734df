/*
 * Three modes that refuse applying a layout, refuse it without throwing, or force it.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots
{
    public enum OverrideAllowApplyLayout
    {
        DoNotAllow,
        DoNotAllowButDoNotThrow,
        ForceAllow,
    }
}
