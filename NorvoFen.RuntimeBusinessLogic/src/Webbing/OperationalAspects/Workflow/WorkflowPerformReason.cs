namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Workflow
{
	/// <summary>
	/// Distinguishes reasons for performing something in workflow manner.
	/// </summary>
	public enum WorkflowPerformReason
	{
		/// <summary>
		/// The reason for performing something is in workflow.
		/// </summary>
		Workflow,
		
		/// <summary>
		/// The reason for performing something is in the permission.
		/// </summary>
		Permission
	};
}
