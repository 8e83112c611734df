namespace Ralvenor.VoyagerLibrary.Data.Common
{
	/// <summary>
	/// How a query runs: as usual, or without waiting for the querier's lock object. The callers
	/// name the second value under several names.
	/// </summary>
	public enum AdoNetExecuteOption
	{
		Default,
		ConcurrencyAllowed,

		LoadAll = ConcurrencyAllowed,
		Reader = ConcurrencyAllowed,
		WithCache = ConcurrencyAllowed
	}
}
