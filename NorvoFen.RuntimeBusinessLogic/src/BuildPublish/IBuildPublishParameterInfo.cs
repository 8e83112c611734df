/*
 * Build and publish parameters; here only whether the user may cancel.
 */
namespace NorvoFen.RuntimeBusinessLogic.BuildPublish;

public interface IBuildPublishParameterInfo
{
    bool UserCanCancel { get; }
}
