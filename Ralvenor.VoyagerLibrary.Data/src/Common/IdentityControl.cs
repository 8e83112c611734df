namespace Ralvenor.VoyagerLibrary.Data.Common
{
	/// <summary>
	/// Whether an updater reads back the identity value of the last inserted row after an update.
	/// The callers name the two values under several names; each further name stands for one of them.
	/// </summary>
	public enum IdentityControl
	{
		With,
		Without,

		Adapt = With,
		AddOrUpdate = With,
		AllowIdentity = With,
		AssignGeneratedValueToRow = With,
		AutoSelectIdentity = With,
		Automatic = With,
		FetchAndSetIdAfterwards = With,
		GetGeneratedIdentityAndReturnToSource = With,
		GetIdentity = With,
		Insert = With,
		On = With,
		ReReadIdentityOnAdd = With,
		RefreshInformation = With,
		Renew = With,
		RetrieveIdentity = With,
		RetrieveIdentityColumnValue = With,
		ReturnFirstRowOnInserted = With,
		ReturnIdentity = With,
		SetIdentityColumnToPrimaryKeyField = With,
		TryRefillIdentityColumnAuto = With,
		UpdateDependentIdentities = With,
		UpdateDependentValues = With,
		UpdateIdentity = With,
		UseIdentityStatement = With,
		WhenFirstTime = With,

		DontGetIdentity = Without,
		DontRetrieveIdentity = Without,
		DontUseReturnValue = Without,
		Ignore = Without,
		IgnoreIdentity = Without,
		KeepIdentity = Without,
		KeepOriginalIdentity = Without,
		No = Without,
		NoCricialIdentity = Without,
		None = Without,
		Off = Without,
		SelectOnly = Without,
		SetSelect = Without,
		Zero = Without
	}
}
