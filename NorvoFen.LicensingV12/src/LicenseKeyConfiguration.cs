namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// What a key to be created holds: its prefix (the edition) and whether it is time limited.
	/// </summary>
	internal sealed class LicenseKeyConfiguration
	{
		public LicenseKeyConfiguration(PrefixTypes prefix, bool isTimeLimited)
		{
			Prefix = prefix;
			IsTimeLimited = isTimeLimited;
		}

		public PrefixTypes Prefix { get; private set; }

		public bool IsTimeLimited { get; private set; }
	}
}
