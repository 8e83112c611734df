/*
 * Event data that carries the file-operation job infos added for publishing; the sequence is
 * stored exactly as given and handed back unchanged.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
	public class PublishJobsAddedEventArgs : EventArgs
	{
		readonly IEnumerable<PublishFileOperationJobInfo>  _infos;

		public PublishJobsAddedEventArgs(IEnumerable<PublishFileOperationJobInfo> infos)
		{
			_infos = infos;
		}

		public IEnumerable<PublishFileOperationJobInfo> Infos
		{
			get
			{
				return _infos;
			}
		}
	}
}
