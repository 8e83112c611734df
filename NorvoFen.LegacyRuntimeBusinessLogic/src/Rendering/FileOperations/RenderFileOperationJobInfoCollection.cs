namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	using System.Collections.Generic;

	/// <summary>
	/// A collection of render file operation job info.
	/// </summary>
	public class RenderFileOperationJobInfoCollection : List<RenderFileOperationJobInfo>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RenderFileOperationJobInfoCollection"/> class.
		/// </summary>
		public RenderFileOperationJobInfoCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderFileOperationJobInfoCollection"/> class.
		/// </summary>
		/// <param name="collection">The collection the elements are taken from.</param>
		public RenderFileOperationJobInfoCollection(IEnumerable<RenderFileOperationJobInfo> collection)
			: base(collection)
		{
		}
	}
}
