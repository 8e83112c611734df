/*
 * Build alone or build and publish; Build is 0, the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.BuildPublish
{
    public enum BuildPublishMode
    {
        Build, BuildAndPublish

    }
}
