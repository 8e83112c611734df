/*
 * Modified or All; Modified is 0 and so the default value.
 */
namespace NorvoFen.RuntimeBusinessLogic.BuildPublish;
public enum BuildPublishDirtyMode
{
    Modified,
    All
}
