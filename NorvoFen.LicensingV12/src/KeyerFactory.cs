namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// Creates the license keyer for a host kind, and names the configurations of the keys that
	/// the application creates for itself.
	/// </summary>
	internal class KeyerFactory
	{
		public KeyerFactory(AppHostKind appHostKind)
		{
			// Producer and Designer read keys the same way.
		}

		public LicenseKeyer CreateAppropriateLicenseKeyer()
		{
			return new LicenseKeyer();
		}

		public LicenseKeyConfiguration FreewareKeyConfiguration
		{
			get { return new LicenseKeyConfiguration(PrefixTypes.ZP12F, false); }
		}

		public LicenseKeyConfiguration TimeLimitedKeyConfiguration
		{
			get { return new LicenseKeyConfiguration(PrefixTypes.ZP12F, true); }
		}
	}
}
