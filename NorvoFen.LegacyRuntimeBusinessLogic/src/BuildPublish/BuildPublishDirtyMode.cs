/*
 * Two values: Modified, the zero default, and All.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish
{
    public enum BuildPublishDirtyMode
    {
        Modified = 0,
        All
    }
}
