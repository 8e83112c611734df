// Missing class of this part, written from its caller (WebProject.DataQuerier), in the shape of 006's copy: a project without a querier.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
	[Serializable]
	public class DataQuerierNotAvailableException : Exception
	{
		public DataQuerierNotAvailableException(string message) : base(message)
		{
		}
	}
}
