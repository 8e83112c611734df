using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
	/// <summary>
	/// An item has a state in a workflow.
	/// A workflow is implemented by certain behaviours.
	/// </summary>
	public interface IWorkflowEnabledItem
	{
		/// <summary>
		/// Gets whether an empty instance was presented, e.g. when lots of other methods return null.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Gets the id of the item.
		/// </summary>
		int ID { get; }
	
		/// <summary>
		/// Gets the state this item is in.
		/// </summary>
		WorkflowState WorkflowState { get; }
		
		/// <summary>
		/// Gets the formated name of the workflow state.
		/// </summary>
		string WorkflowStateName { get; }

		/// <summary>
		/// Gets the state an item is usually created with.
		/// </summary>
		WorkflowState InitialWorkflowState { get; }
		
		/// <summary>
		/// Answers whether this item is workflow enabled in the first place.
		/// </summary>
		bool IsWorkflowEnabled { get; }
		
		/// <summary>
		/// Gets the workflow control instance responsible for this item.
		/// </summary>
		/// <param name="outputInformation">The output flavor.</param>
		WorkflowStoreBehaviourInstance GetWorkflowInstance(StoreInformation outputInformation);
	}
}
