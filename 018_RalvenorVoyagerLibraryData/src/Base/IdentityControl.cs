namespace Ralvenor.VoyagerLibrary.Data.Base
{
	/// <summary>
	/// Whether an updater reads back the identity value of the last inserted row after an update.
	/// </summary>
	public enum IdentityControl
	{
		With,
		Without
	}
}
