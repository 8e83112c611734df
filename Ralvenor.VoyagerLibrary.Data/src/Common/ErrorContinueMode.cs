namespace Ralvenor.VoyagerLibrary.Data.Common
{
	/// <summary>
	/// What a querier does after a failed query, as chosen by a handler of its QueryErrorOccurred event.
	/// </summary>
	public enum ErrorContinueMode
	{
		ForwardError,
		Retry,
		Cancel,

		Throw = ForwardError,
		RetrySilently = Retry
	}
}
