using System;

namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// Reads a license key. The one key that this code can verify is the freeware key, which the
	/// application gives itself and which grants the freeware edition only; it holds no feature
	/// values, no hardware or installation binding and no expiry. Every other key is refused with
	/// an InvalidKeyException, and no activation code is taken as valid. An empty key means no
	/// license.
	/// </summary>
	internal class LicenseKeyer
	{
		private const string FreewareKey = "ZP12F-0000-0000-0000-0000";

		private string _key = string.Empty;

		public string GetKey()
		{
			return _key;
		}

		public void SetKey(string key)
		{
			key = (key ?? string.Empty).Trim();

			if (key.Length > 0 && !IsKeyValid(key))
			{
				throw new InvalidKeyException(string.Format("The license key '{0}' can't be verified.", key));
			}

			_key = key;
		}

		public bool IsKeyValid(string key)
		{
			return key == FreewareKey;
		}

		/// <summary>
		/// The key's text up to its first dash.
		/// </summary>
		public string GetKeyPrefixString()
		{
			var dash = _key.IndexOf('-');
			return dash > 0 ? _key.Substring(0, dash) : _key;
		}

		public string GetConfigurationValue(string name)
		{
			return null;
		}

		/// <summary>
		/// Only the freeware key is made; a time-limited or any other key is refused.
		/// </summary>
		public string CreateKey(LicenseKeyConfiguration configuration)
		{
			if (configuration.Prefix != PrefixTypes.ZP12F || configuration.IsTimeLimited)
			{
				throw new InvalidKeyException(string.Format("A {0} key can't be created here.", configuration.Prefix));
			}

			return FreewareKey;
		}

		public bool IsActivated(string activationKey)
		{
			return false;
		}

		public bool IsActivationRequired
		{
			get { return false; }
		}

		public string GetHardwareID()
		{
			return string.Empty;
		}

		public string GetInstallationID()
		{
			throw new InvalidKeyException("The key holds no installation ID.");
		}

		public DateTime GetActivationExpireDate()
		{
			return DateTime.MaxValue;
		}

		public bool IsTimeLimitedLicense
		{
			get { return false; }
		}

		public DateTime GetLicenseExpireDate()
		{
			return DateTime.MaxValue;
		}
	}
}
