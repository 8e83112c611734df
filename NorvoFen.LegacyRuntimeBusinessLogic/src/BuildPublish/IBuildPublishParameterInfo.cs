/*
 * A read-only contract exposing whether the user can cancel.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish
{
    public interface IBuildPublishParameterInfo
    {                
        bool UserCanCancel
        {
            get;
        }
    }
}
