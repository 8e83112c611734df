using System.Collections;

namespace Ralvenor.VoyagerLibrary.Data.Base
{
	/// <summary>
	/// The parameters of one query, of the querier's provider type.
	/// </summary>
	public interface IAdoNetParameterCollection : IList
	{
	}
}
