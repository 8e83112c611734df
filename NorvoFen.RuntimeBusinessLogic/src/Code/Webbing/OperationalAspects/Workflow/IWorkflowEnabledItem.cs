/*
 * Read-only view of an item's workflow: its id, whether it is empty or workflow enabled, its
 * current and initial WorkflowState, its state name, and its store behaviour instance.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
    public interface IWorkflowEnabledItem
    {
        bool IsEmpty { get; }
        int ID { get; }
        WorkflowState WorkflowState { get; }
        String WorkflowStateName { get; }
        WorkflowState InitialWorkflowState { get; }
        bool IsWorkflowEnabled { get; }
        WorkflowStoreBehaviourInstance WorkflowInstance { get; }
    }
}
