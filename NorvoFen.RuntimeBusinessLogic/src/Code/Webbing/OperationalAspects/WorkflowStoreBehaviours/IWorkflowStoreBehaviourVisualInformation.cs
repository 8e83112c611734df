using System;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
	/// <summary>
	/// Visual representation of a workflow store behaviour, shown to the user in the GUI
	/// </summary>
	public interface IWorkflowStoreBehaviourVisualInformation
	{
		/// <summary>
		/// The name of the behaviour
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The human-readable (and localizable) name of the behaviour
		/// </summary>
		string UserReadableName { get; }

		/// <summary>
		/// The behaviour description
		/// </summary>
		string Description { get; }

		/// <summary>
		/// The behaviour's class ID
		/// </summary>
		Guid ClassID { get; }

		/// <summary>
		/// Indicates whether the represented behaviour can actually be configured (instance specific configuration)
		/// </summary>
		bool IsInstanceConfigurable { get; }

		/// <summary>
		/// Gets the summary text shown to the user in the GUI
		/// </summary>
		/// <param name="instance">The behaviour instance with culture specific data</param>
		/// <returns>The instance summary text</returns>
		string GetSummaryText(WorkflowStoreBehaviourInstance instance);

		/// <summary>
		/// Configures the behaviour instance
		/// </summary>
		/// <param name="instance">The behaviour instance to configure</param>
		void ConfigureInstance(WorkflowStoreBehaviourInstance instance);
	}
}
