namespace Ralvenor.VoyagerLibrary.Data.Core
{
	/// <summary>
	/// Counts of the queries a querier ran, and how many of them the cache answered.
	/// </summary>
	public interface IAdoNetStatisticInformation
	{
		int NumberOfPerformedQueries { get; }

		int NumberOfQueriesFromCache { get; }

		int NumberOfQueriesFromDatabase { get; }
	}
}
