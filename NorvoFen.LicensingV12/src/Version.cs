using System.Collections.Generic;

namespace NorvoFen.LicensingV12
{
	/// <summary>
	/// One edition: its type and name, the host kind it is valid for, and the features it grants.
	/// A feature set without a value has no limit (int.MaxValue); a feature that is not set has
	/// the value 0.
	/// </summary>
	public class Version
	{
		private readonly Dictionary<FeatureTypes, int> _features = new Dictionary<FeatureTypes, int>();

		internal Version(VersionTypes versionType, AppHostKind validAppHostKind)
			: this(versionType, versionType.ToString(), validAppHostKind)
		{
		}

		internal Version(VersionTypes versionType, string name, AppHostKind validAppHostKind)
		{
			VersionType = versionType;
			Name = name;
			ValidAppHostKind = validAppHostKind;
		}

		public VersionTypes VersionType { get; private set; }

		public string Name { get; private set; }

		public AppHostKind ValidAppHostKind { get; private set; }

		internal void SetFeature(FeatureTypes featureType)
		{
			SetFeature(featureType, int.MaxValue);
		}

		internal void SetFeature(FeatureTypes featureType, int limitOrValue)
		{
			_features[featureType] = limitOrValue;
		}

		public bool HasFeature(FeatureTypes featureType)
		{
			return _features.ContainsKey(featureType);
		}

		public int GetFeatureValue(FeatureTypes featureType)
		{
			int value;
			return _features.TryGetValue(featureType, out value) ? value : 0;
		}
	}
}
