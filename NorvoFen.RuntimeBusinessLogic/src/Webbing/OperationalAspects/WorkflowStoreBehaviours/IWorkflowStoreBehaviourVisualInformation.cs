using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
	/// <summary>
	/// Describes the visual hints inside a workflow store behaviour.
	/// </summary>
	public interface IWorkflowStoreBehaviourVisualInformation
	{
		/// <summary>
		/// Gets the raw-name of the workflow store behaviour.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets a user readable name of the workflow store behaviour.
		/// </summary>
		string UserReadableName { get; }

		/// <summary>
		/// Gets a description of the workflow store behaviour.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets the class-id of the workflow store behaviour.
		/// </summary>
		Guid ClassID { get; }
		
		/// <summary>
		/// Gets wheher this instance is configurable at all.
		/// </summary>
		bool IsInstanceConfigurable { get; }

		/// <summary>
		/// Provides a hint on the configuration of an instance.
		/// </summary>
		/// <param name="instance">The instance to retrieve the hint from.</param>
		string GetSummaryText(WorkflowStoreBehaviourInstance instance);

		/// <summary>
		/// Provides a configuration dialog box with for configuration of the given workflow store behaviour.
		/// </summary>
		/// <param name="instance">The behaviour use configure.</param>
		void ConfigureInstance(WorkflowStoreBehaviourInstance instance);
	}
}
