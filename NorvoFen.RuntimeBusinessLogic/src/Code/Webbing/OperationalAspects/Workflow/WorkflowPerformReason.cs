/*
 * Two reasons, Workflow at 0 and Permission at 1.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
    public enum WorkflowPerformReason
    {
        Workflow,
        Permission
    }
}
