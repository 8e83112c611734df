namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// Host hooks for storing license values, reading features and ending the application.
	/// </summary>
	public interface ILicensingAppHostConnector
	{
		void StoreLicenseValue(string name, object value);

		object RestoreLicenseValue(string name);

		/// <summary>
		/// Reads a value that an earlier version stored, for migrating it; null if there is none.
		/// </summary>
		object RestorePreviousLicenseValue(string name);

		AppHostKind GetCurrentAppHostKind();

		int GetCurrentFeatureValue(FeatureTypes featureType);

		void TerminateApplicationImmediately();
	}
}
