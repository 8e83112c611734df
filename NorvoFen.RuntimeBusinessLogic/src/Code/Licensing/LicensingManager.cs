/*
 * Works out which license tier the installation holds and caches the answer. The license name and
 * key come from global persistent storage, with the licenseName and licenseKey appSettings as
 * fallbacks; a desktop installation always uses the keyer's desktop name instead. HasLicenseCode
 * checks each flag bit of the requested code against the keyer's per-application checks, and
 * getLicenseCode tries the tiers in a fixed order, returning the first one that matches. Results
 * are kept in nullable fields and a dictionary that are written under _cacheLock. ClearCache
 * resets all of them, and SetLicense, the modules setter and the scavenge notification call it.
 * Current lazily creates a single instance, and that instance registers itself with the
 * application cache manager.
 */
#region imports

using System;
using System.Collections.Generic;
using System.Configuration;

using Ralvenor.EnterpriseLibrary;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Tools;
using Ralvenor.EnterpriseLibrary.Windows.Persistance;

using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.Licensing.Code.Licensing;
using System.Text.RegularExpressions;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Model;

#endregion


namespace NorvoFen.RuntimeBusinessLogic.Code.Licensing {
	/// <summary>
	/// Manages license information
	/// </summary>
	public class LicensingManager : IActivatableCache, IDataCacheManagerNotification, IDisposable {

		#region members

		#region statics

		/// <summary>
		/// Guards only the lazy creation in Current; the per-instance caches use _cacheLock
		/// instead.
		/// </summary>
		private static readonly System.Object _typeLock = new System.Object();
		/// <summary>
		/// Minimum gap of two hours between cache clears triggered by scavenging.
		/// </summary>
		private static readonly TimeSpan _scavengeDelta = new TimeSpan(2, 0, 0);

		// The single instance manager.
		private static volatile LicensingManager _current;

		#endregion


		// Values read from persistent store
		//-----------------------------

		private string _cacheFor_LicenseName;
		/// <summary>
		/// Null or empty means not loaded, so LicenseKey reloads it on the next read.
		/// </summary>
		private string _cacheFor_LicenseKey;
		/// <summary>
		/// Null means the tier has not been computed since the last ClearCache.
		/// </summary>
		private LicenseCodes? _cacheFor_LicenseCode;
		/// <summary>
		/// Null means MaximumAllowedNumberOfPages recomputes the limit on its next read.
		/// </summary>
		private int? _cacheFor_MaxPages;

		/// <summary>
		/// Taken when writing the cached values and when clearing them; the checks that read them
		/// run outside it.
		/// </summary>
		private readonly object _cacheLock = new object();
		/// <summary>
		/// Remembers HasLicenseCode(code) results for the stored name and key, keyed by the
		/// requested code value.
		/// </summary>
		private readonly Dictionary<LicenseCodes, bool> _cacheFor_HasLicenseCode = new Dictionary<LicenseCodes, bool>();

		#endregion

		//	STATIC
		#region instance creation

		/// <summary>
		/// Simple classic singleton constructor
		/// </summary>
		private LicensingManager() {
			// preparae caching
			Host.Current.ApplicationCacheManager.RegisterCache(this);
			
			(this as IActivatableCache).ClearCache();
		}

		/// <summary>
		/// Runs the same unregistration as Dispose for an instance that was never disposed
		/// explicitly.
		/// </summary>
		~LicensingManager() {

			// dispose
			doDispose();
		}


		/// <summary>
		/// Simple dispose method, calles GC.SuppressFinalize internally
		/// </summary>
		public void Dispose() {

			// dispose
			doDispose();

			// mark as disposed
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Shared by Dispose and the finalizer; it only removes this instance from the host's cache
		/// registry and leaves cached values in place.
		/// </summary>
		private void doDispose() {

			NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);

		}

		#endregion instance creation


		//	PUBLIC
		#region public API

		#region license management

		public bool HasLicenseCode(LicenseCodes code) {
			bool exists;
			// The first call for each code runs the keyer check against the stored LicenseName and
			// LicenseKey; later calls read the dictionary until ClearCache empties it.
			if (!_cacheFor_HasLicenseCode.TryGetValue(code, out exists)) {
				// The keyer check runs before the lock is taken; only the dictionary write is
				// locked.
				bool value = HasLicenseCode(code, LicenseName, LicenseKey);
				lock (_cacheLock) {
					_cacheFor_HasLicenseCode[code] = value;
				}
				exists = value;
			}
			return exists;
		}

		public bool HasLicenseCode(LicenseCodes code, string name, string key) {
			// A new keyer is built from the given name and key on every call, and each flag bit in
			// code is then tested in turn. A code that combines flags returns true as soon as any
			// one flag is licensed; for example, Desktop|Enterprise on a server installation skips
			// the Desktop and Professional tests and returns the Enterprise result.
			LicenseKeyer keyer = new LicenseKeyer();
			keyer.Initialize(name, key);

			// The Desktop bit succeeds on a desktop installation either when the key is empty or
			// when the keyer licenses the desktop application ID.
			if ((((Int32)code) & (Int32)LicenseCodes.Desktop) != 0
				&& Host.Current.IsDesktopInstallation) {
				if (
					String.IsNullOrEmpty(key)
					|| keyer.ApplicationIsLicensed(ApplicationID.z9Project_v9_0_DesktopInstallation)
					) {
					return true;
				}
			}

			// Professional is granted only on desktop installations.
			if ((((Int32)code) & (Int32)LicenseCodes.Professional) != 0
				&& Host.Current.IsDesktopInstallation
				&& keyer.ApplicationIsLicensed(ApplicationID.z9Project_v9_0_ProfessionalInstallation)) {
				return true;
			}

			// Enterprise, Personal and Universal do not depend on the installation type.
			if ((((Int32)code) & (Int32)LicenseCodes.Enterprise) != 0
				&& keyer.ApplicationIsLicensed(ApplicationID.z9Project_v9_0_EnterpriseInstallation)) {
				return true;
			}

			if ((((Int32)code) & (Int32)LicenseCodes.Personal) != 0
				&& keyer.ApplicationIsLicensed(ApplicationID.z9Project_v9_0_PersonalServerInstallation)) {
				return true;
			}

			if ((((Int32)code) & (Int32)LicenseCodes.Universal) != 0
				&& keyer.ApplicationIsLicensed(ApplicationID.z9Project_v9_0_UniversalInstallation)) {
				return true;
			}

			if ((((Int32)code) & (Int32)LicenseCodes.Freeware) != 0
				&& (!HasLicenseCode(LicenseCodes.Freeware, name, key))
				&& (!HasLicenseCode(LicenseCodes.Desktop, name, key))
				&& (!HasLicenseCode(LicenseCodes.Professional, name, key))
				&& (!HasLicenseCode(LicenseCodes.Enterprise, name, key))
				&& (!HasLicenseCode(LicenseCodes.Universal, name, key))
				) {
				return true;
			}
			// None of the requested bits matched a licensed application.
			return false;
		}

		/// <summary>
		/// True if any of the five tiers that getLicenseCode tries matches the given name and key;
		/// Personal is not among them.
		/// </summary>
		public bool HasAnyLicense(string licenseName, string licenseKey) {
			return (
				HasLicenseCode(LicenseCodes.Freeware, licenseName, licenseKey)
				|| HasLicenseCode(LicenseCodes.Desktop, licenseName, licenseKey)
				|| HasLicenseCode(LicenseCodes.Professional, licenseName, licenseKey)
				|| HasLicenseCode(LicenseCodes.Enterprise, licenseName, licenseKey)
				|| HasLicenseCode(LicenseCodes.Universal, licenseName, licenseKey)
				);
		}

		/// <summary>
		/// Gives the tier description for any name and key without touching the cached LicenseCode.
		/// </summary>
		public string GetLicenseText(string licenseName, string licenseKey) {
			return getLicenseCode(licenseName, licenseKey).GetEnumDescription();
		}

		/// <summary>
		/// returns the maximum number of specified pages, 
		/// this only applys to free version
		/// can be extended by configSetting "maxPages"
		/// </summary>
		/// <param name="licenseName"></param>
		/// <param name="licenseKey"></param>
		/// <returns>MaximumAllowedNumberOfPages</returns>
		public int GetMaximumAllowedNumberOfPages(string licenseName, string licenseKey) {
			int result;
			// Freeware, or stored credentials that resolve to None, allow 10 pages and Desktop
			// allows 80. Any other tier returns int.MaxValue at once and never reads the config
			// override.
			if (HasLicenseCode(LicenseCodes.Freeware, licenseName, licenseKey)
				|| HasLicenseCode(LicenseCodes.None)) {
				result = 10;
			} else if (HasLicenseCode(LicenseCodes.Desktop, licenseName, licenseKey)) {
				result = 80;
			} else {
				// all other install are unlimited
				return int.MaxValue;
			}
			// The maxPages setting is stored encrypted, and ToInt32 receives the tier default as
			// its argument. Math.Max means the setting can only raise the limit: with Desktop, a
			// decrypted 50 stays at 80, while 200 becomes 200.
			string mpAppSetting = ConfigurationManager.AppSettings["maxPages"];
			if (!string.IsNullOrEmpty(mpAppSetting)) {
				result = Math.Max(
					mpAppSetting.DecryptString().ToInt32(result),
					result
				);
			}
			return result;
		}
		
		/// <summary>
		/// Saves the license codes
		/// </summary>
		/// <param name="licenseName"></param>
		/// <param name="licenseKey"></param>
		public void SetLicense(string licenseName, string licenseKey) {
			// Read before saving, so it reflects the tier for the values in place at that point.
			LicenseCodes oldLicenseCode = this.LicenseCode;

			PersistanceHelper.SaveValue(Host.Current.GlobalPersistentStorage, "LicenseName", licenseName);
			PersistanceHelper.SaveValue(Host.Current.GlobalPersistentStorage, "LicenseKey", licenseKey);

			LicenseCodes newLicenseCode = this.LicenseCode;

			(this as IActivatableCache).ClearCache();

			// The enter date is written on first entry, when no stored date reads later than
			// DateTime.MinValue, or when the two tier readings differ.
			if ((LicenseEnteredDate <= DateTime.MinValue) || (oldLicenseCode != newLicenseCode))
				PersistanceHelper.SaveValue(Host.Current.GlobalPersistentStorage, "LicenseEnterDate", DateTime.Now);
		}
		


		#endregion


		/// <summary>
		/// Read from persistent storage on every access and never cached.
		/// </summary>
		public DateTime LicenseEnteredDate {
			get {
				return PersistanceHelper.RestoreValue(Host.Current.GlobalPersistentStorage, "LicenseEnterDate").ToDateTime();
			}
		}

		/// <summary>
		/// Retrieves the single instance of the manager.
		///
		/// When accessed for the first time, creates the sole instance which 
		/// will be returned on all subsequent calls.
		///
		/// Current is declared as %#quot;volatile%#quot; to make sure that all subsequent
		/// reads of the variable will see all modifications to the variable 
		/// made by one thread.
		///
		/// The thread-safety of the constructor is guaranteed by locking a 
		/// private static lock object.
		/// </summary>
		/// <returns>The sole instance of LicensingManager</returns>
		public static LicensingManager Current {

			// Creating the instance registers it with the cache manager, so the inner null check
			// stops a thread that waited on the lock from building and registering a second
			// instance.
			get {

				// load once at a time
				if (_current == null) {
					lock (_typeLock) {
						if (_current == null) {
							_current = new LicensingManager();
						}
					}
				}
				return _current;
			}
		}

		#region license testing

		public String LicenseName {
			get {
				// An empty value counts as not cached, so while no name is set every read goes
				// back to storage and configuration.
				if (String.IsNullOrEmpty(_cacheFor_LicenseName)) {
					lock (_cacheLock) {
						// Desktop installations ignore stored and configured names.
						if (Host.Current.IsDesktopInstallation) {
							_cacheFor_LicenseName = LicenseKeyer.DesktopLicenseName;
						} else {
							// The stored value takes precedence over the licenseName appSetting.
							_cacheFor_LicenseName = ConvertHelper.ToString(PersistanceHelper.RestoreValue(Host.Current.GlobalPersistentStorage, "LicenseName"));
							if (String.IsNullOrEmpty(_cacheFor_LicenseName)) {
								_cacheFor_LicenseName = ConfigurationManager.AppSettings["licenseName"];
							}
						}
					}
				}
				return _cacheFor_LicenseName;
			}
		}

		public String LicenseKey {
			get {
				if (String.IsNullOrEmpty(_cacheFor_LicenseKey)) {
					lock (_cacheLock) {
						// Uses the same order as LicenseName, storage first and then the
						// licenseKey appSetting, but has no desktop special case.
						_cacheFor_LicenseKey = ConvertHelper.ToString(PersistanceHelper.RestoreValue(Host.Current.GlobalPersistentStorage, "LicenseKey"));
						if (String.IsNullOrEmpty(_cacheFor_LicenseKey)) {
							_cacheFor_LicenseKey = ConfigurationManager.AppSettings["licenseKey"];
						}
					}
				}
				return _cacheFor_LicenseKey;
			}
		}

		public string[] LicensedModulesLicenseKeys {
			get {
				// The keys are stored as one space-joined string. Because the split pattern has a
				// capturing group, the whitespace runs come back as their own elements, so "a b"
				// yields "a", " ", "b", and an empty stored value yields one empty string.
				return Regex.Split(PersistanceHelper.RestoreValue(Host.Current.GlobalPersistentStorage, "LicensedModulesLicenseKeys").ToString(string.Empty), @"(\s+)");
			}
			set {
				// Null stores an empty list. Any set also clears every cache, so the tier checks
				// run again.
				PersistanceHelper.SaveValue(Host.Current.GlobalPersistentStorage, "LicensedModulesLicenseKeys", value == null ? string.Empty : string.Join(" ", value).Trim());
				(this as IActivatableCache).ClearCache();
			}
		}

		public LicenseCodes LicenseCode {
			get {
				// The tier is computed outside the lock and then kept until ClearCache.
				if (!_cacheFor_LicenseCode.HasValue) {
					LicenseCodes value = getLicenseCode(LicenseName, LicenseKey);
					lock (_cacheLock) {
						_cacheFor_LicenseCode = value;
					}
					return value;
				}
				return _cacheFor_LicenseCode.Value;
			}
		}

		public string LicenseText {
			get {
				// Describes the cached tier; GetLicenseText does the same for any name and key.
				return LicenseCode.GetEnumDescription();
			}
		}


		#endregion

		#endregion public API

		#region direct access members


		public string MyPCID {
			get {
				// Passes the keyer's static values straight through, uncached.
				return LicenseKeyer.CurrentPCID;
			}
		}

		public string DesktopLicenseName {
			get {
				return LicenseKeyer.DesktopLicenseName;
			}
		}


		#endregion direct access members



		//	PRIVATE
		#region internal implementation

		private LicenseCodes getLicenseCode(string licenseName, string licenseKey) {
			// Tiers are tried in priority order with Freeware first, and the first match wins.
			// Personal is never returned here, and when nothing matches the result is None.
			if (HasLicenseCode(LicenseCodes.Freeware, licenseName, licenseKey)) {
				return LicenseCodes.Freeware;
			} else if (HasLicenseCode(LicenseCodes.Desktop, licenseName, licenseKey)) {
				return LicenseCodes.Desktop;
			} else if (HasLicenseCode(LicenseCodes.Professional, licenseName, licenseKey)) {
				return LicenseCodes.Professional;
			} else if (HasLicenseCode(LicenseCodes.Enterprise, licenseName, licenseKey)) {
				return LicenseCodes.Enterprise;
			} else if (HasLicenseCode(LicenseCodes.Universal, licenseName, licenseKey)) {
				return LicenseCodes.Universal;
			}
			return LicenseCodes.None;
		}


		#endregion internal implementation


		#region IActivatableCache Members

		bool IActivatableCache.IsCacheActive {
			get {
				// Always reports active and ignores assignments.
				return true;
			}
			set { }
		}

		void IActivatableCache.ClearCache() {
			// Resets every cached value so the next reads go back to storage, configuration and
			// the keyer.
			lock (_cacheLock) {
				_cacheFor_HasLicenseCode.Clear();
				_cacheFor_LicenseKey = null;
				_cacheFor_LicenseName = null;
				_cacheFor_LicenseCode = null;
				_cacheFor_MaxPages = null;
			}
		}

		DataCacheManagerStatusInformation IActivatableCache.StatusInformation {
			get {
				// This cache provides no status information.
				return null;
			}
		}

		/// <summary>
		/// Number of scavenge notifications that actually cleared the cache.
		/// </summary>
		int _scavengeCount;
		/// <summary>
		/// Starting at MinValue makes the first scavenge notification always clear the cache.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;
		public int MaximumAllowedNumberOfPages {
			get {
				// Keeps the limit for the stored name and key until ClearCache resets it.
				if (_cacheFor_MaxPages.HasValue == false)
					_cacheFor_MaxPages = GetMaximumAllowedNumberOfPages(LicenseName, LicenseKey);

				return _cacheFor_MaxPages.Value;
			}
		}

		#endregion


		#region IDataCacheManagerNotification Members

		/// <summary>
		/// Invalidation events are ignored; only scavenging clears this cache.
		/// </summary>
		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) { }

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
			// A scavenge within two hours of the last clear is ignored, so after a clear at 10:00,
			// scavenges until 12:00 do nothing.
			if ((_lastScavengeTime + _scavengeDelta) < DateTime.Now) {
				(this as IActivatableCache).ClearCache();
				_lastScavengeTime = DateTime.Now;
				_scavengeCount++;
			}
		}

		#endregion
	}
}
