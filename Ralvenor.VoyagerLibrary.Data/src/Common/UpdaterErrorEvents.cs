namespace Ralvenor.VoyagerLibrary.Data.Common
{
	public delegate void UpdateErrorOccurredEvent(object sender, UpdateErrorOccurredEventArgs args);

	public delegate void RowUpdatedErrorOccurredEvent(object sender, RowUpdatedErrorOccurredEventArgs args);

	public delegate void RowUpdatingErrorOccursEvent(object sender, RowUpdatingErrorOccursEventArgs args);

	public delegate void QueryErrorOccurredEvent(object sender, QueryErrorOccurredEventArgs args);
}
