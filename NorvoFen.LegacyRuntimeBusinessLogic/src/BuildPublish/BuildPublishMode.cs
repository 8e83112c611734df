/*
 * Two values: Build, the zero default, and BuildAndPublish.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish
{
    public enum BuildPublishMode
    {
        Build = 0,
        BuildAndPublish
    }
}
