using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Code.Publishing;

namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
	/// <summary>
	/// Carries the publish jobs that were just added. The sequence is kept as given and not copied,
	/// so it reflects any later change to its source.
	/// </summary>
	public class PublishJobsAddedEventArgs : EventArgs
	{
		#region Fields (1) 

		private readonly IEnumerable<PublishFileOperationJobInfo> _infos;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="PublishJobsAddedEventArgs"/> class.
		/// </summary>
		/// <param name="infos">The infos.</param>
		public PublishJobsAddedEventArgs(IEnumerable<PublishFileOperationJobInfo> infos)
		{
			_infos = infos;
		}

		#endregion Constructors 

		#region Properties (1) 

		/// <summary>
		/// Gets the infos.
		/// </summary>
		/// <value>The infos.</value>
		public IEnumerable<PublishFileOperationJobInfo> Infos
		{
			get
			{
				return _infos;
			}
		}

		#endregion Properties 
	}
}
