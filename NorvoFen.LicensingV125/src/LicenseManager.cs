using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV12.ActivationService;
using Version = NorvoFen.LicensingV12.Version;

namespace NorvoFen.LicensingV125
{
  /// <summary>
  /// Manages all accesses to licensings information.
  /// </summary>
  public class LicenseManager
  {
    /// <summary>
    /// Pattern matches for for error coding in SoapException.Message.
    /// </summary>
    public static readonly IEnumerable<string> ParseFields = 
      new[] {"Fehlercode: [", "Fehlercode:[", "ErrorCode:[", "ErrorCode: ["};

    private ILicensingAppHostConnector _appHostConnector; // callbacks into host, can be null

    private Version _currentVersion;
    private LicenseKeyer _currentKeyer; // decodes license key to get version

    private DateTime _currentLicenseEnterDate; // when license key was entered or stored
    private string _currentActivationKey; // provided for current license key
    // ReSharper disable once InconsistentNaming
    private bool _wantStoreActivationKey; // whether we need to persist free default license with Producer

    private static readonly Lazy<LicenseManager> Singleton =
        new Lazy<LicenseManager>(() => new LicenseManager());

    public LicenseManager(ILicensingAppHostConnector appHostConnector = null)
    {
      _appHostConnector = appHostConnector;
    }

    public void Initialize(ILicensingAppHostConnector appHostConnector)
    {
      _appHostConnector = appHostConnector;
    }

    public static LicenseManager Instance
    {
      get { return Singleton.Value; }
    }

    /// <summary>
    /// Whether this application is manufacturer installation. In contrast to other customers these
    /// installations need not be activated.
    /// </summary>
    public bool IsManufacturerInstallation
    {
      get
      {
        return HasFeature(FeatureTypes.Manufacturer) || 
          CurrentVersion.VersionType == VersionTypes.Manufacturer ||
          (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["isManufacturerInstallation"]) &&
          ConfigurationManager.AppSettings["isManufacturerInstallation"].ToLowerInvariant() == "true");
      }
    }

    /// <summary>
    /// Whether the current license is the freeware one, or there is no valid license at all.
    /// </summary>
    public bool IsFreeware
    {
      get
      {
        return _currentVersion == null || _currentVersion.VersionType == VersionTypes.Freeware ||
          _currentVersion.VersionType == VersionTypes.Unlicensed;
      }
    }

    public string ApplicationLicenseShortName
    {
      get
      {
        var appSettingsKey = CurrentKey; // license key currently used

        // no license key set
        if (string.IsNullOrEmpty(appSettingsKey))
        {
          return string.Empty; // return dummy license number
        }

        // get first part of license key string = "short name" = string up to first "-"
        var dash = appSettingsKey.IndexOf('-');
        // no dash found, so key has no short name at all
        if (dash <= 0)
        {
          return string.Empty; // return dummy license number
        }

        // the "short name" excludes the dash
        return appSettingsKey.Substring(0, dash);
      }
    }

    public void RestoreLicenseFromPersistentStorage()
    {
      if (_appHostConnector == null)
      {
        throw new Exception(Properties.Resources.LicenseManager_RestoreLicenseFromPersistentStorage_);
      }

      // from current entries
      var savedKey = _appHostConnector.RestoreLicenseValue("LicenseKey") as string;
      // from current entries
      var savedDate = _appHostConnector.RestoreLicenseValue("LicenseEnterDate");
      // from current entries
      var savedActivationCode = _appHostConnector.RestoreLicenseValue("LicenseActivationCode");

      // NO KEY:  restore license from older entries (legacy) for version migration
      // or KEY BUT TOO SHORT FOR REINTERPRETATION: no activation key possible

      if (string.IsNullOrEmpty(savedKey) || (savedKey.Length >= 5) && (savedKey[4] == 'F'))
      {
        savedKey = _appHostConnector.RestorePreviousLicenseValue("LicenseKey") as string; // from legacy entries

        if (!string.IsNullOrEmpty(savedKey))
        {
          _appHostConnector.StoreLicenseValue("LicenseKey", savedKey);
        }
      }
      
      if (savedDate == null)
      {
        savedDate = _appHostConnector.RestorePreviousLicenseValue("LicenseEnterDate"); // from legacy entries

        if (savedDate != null)
        {
          _appHostConnector.StoreLicenseValue("LicenseEnterDate", savedDate);
        }
      }
      
      if (savedActivationCode == null)
      {
        savedActivationCode = _appHostConnector.RestorePreviousLicenseValue("LicenseActivationCode"); // from legacy entries

        if (savedActivationCode != null)
        {
          _appHostConnector.StoreLicenseValue("LicenseActivationCode", savedActivationCode);
        }
      }

      DateTime.TryParse((string) savedDate, out _currentLicenseEnterDate);
      _currentActivationKey = (string) savedActivationCode;

      // set key
      if (!string.IsNullOrEmpty(savedKey))
      {
        SetLicenseKey(savedKey);
      }
      else
      {
        switch (doGetAppHostKind())
        {
          case AppHostKind.Producer:
            CreateSetFreewareLicense();
            StoreLicenseToPersistentStorage();
            break;
          case AppHostKind.Designer:
            SetLicenseKey(string.Empty); // clears current license key
            _currentActivationKey = string.Empty;
            _currentLicenseEnterDate = DateTime.MinValue;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    public static string GetLicenseKeyHash(string key)
    {
      return getMd5(key);
    }

    private static string getMd5(string text)
    {
      if (string.IsNullOrEmpty(text))
      {
        return string.Empty;
      }

      using (var md5 = MD5.Create())
      {
        using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(text)))
        {
          var hash = md5.ComputeHash(ms);

          var sb = new StringBuilder();
          foreach (var b in hash)
            sb.Append(b);

          return sb.ToString();
        }
      }
    }

    public string LicenseKeyHash
    {
      get { return GetLicenseKeyHash(_currentKeyer == null ? null : _currentKeyer.GetKey()); }
    }

    public void StoreLicenseToPersistentStorage()
    {
      if (_appHostConnector == null)
      {
        return;
      }

      if (_currentKeyer == null)
      {
        return;
      }

      _appHostConnector.StoreLicenseValue("LicenseKey", _currentKeyer.GetKey());
      _appHostConnector.StoreLicenseValue("LicenseEnterDate", _currentLicenseEnterDate);
      // may not yet activated, but still stored a previous key that we want to persist anyway,
      // persist anyway in this case, so no activation is required for free default license
      if (
        (!string.IsNullOrEmpty(_currentActivationKey) && _currentKeyer.IsActivated(_currentActivationKey)) 
        || _wantStoreActivationKey
      )
      {
        _appHostConnector.StoreLicenseValue("LicenseActivationCode", _currentActivationKey);
      }
    }

    /// <summary>
    /// Associates the given license key to the current installation
    /// by checking it and setting all relevant properties.
    /// </summary>
    public void SetLicenseKey(string licenseKey)
    {
      var keyerFactory = new KeyerFactory(doGetAppHostKind());
      var keyer = keyerFactory.CreateAppropriateLicenseKeyer();

      _currentKeyer = keyer;
      _currentKeyer.SetKey(licenseKey);
      if (_currentKeyer.IsKeyValid(_currentKeyer.GetKey()) && _currentLicenseEnterDate != DateTime.MinValue)
      {
        _currentLicenseEnterDate = DateTime.Now;
      }

      // map to version via license keyer
      loadCurrentVersionFromLicense();
    }

    private AppHostKind doGetAppHostKind()
    {
      return _appHostConnector == null ? AppHostKind.Producer : _appHostConnector.GetCurrentAppHostKind();
    }

    /// <summary>
    /// Associates the given activation key to the current installation - i.e. to the license key.
    /// </summary>
    public void SetActivationKey(string activationKey)
    {
      _currentActivationKey = activationKey;
    }

    public void CreateSetFreewareLicense()
    {
      SetLicenseKey(doCreateFreewareLicenseKey());
      _wantStoreActivationKey = true; // default license is always given an activation key
      _currentLicenseEnterDate = DateTime.Now; // current date for license age check
    }

    public void CreateSetTimeLimitedDemoLicense()
    {
      SetLicenseKey(doCreateTimeLimitedLicenseKey());
      _currentLicenseEnterDate = DateTime.Now; // current date for license age check
    }

    #region Activation 

    /// <summary>
    /// Tries to get an activation key for the current license key from the server and sets the result 
    /// to the current license in case of success. Do not recall SetLicenseKey afterwards!
    /// </summary>
    public void ActivateLicense( ILicensingCallback callbackHandler )
    {
      // activate license
      doActivateLicense(callbackHandler);
    }

    public void DeactivateLicense(ILicensingCallback callbackHandler)
    {
      // deactivate license
      doDeactivateLicense(callbackHandler);
    }

    private void doActivateLicense(ILicensingCallback callbackHandler)
    {
      var licensingService = new LicensingAndActivationService();

      // start information (1st entry) //  "LicenseManager: trying to activate your license..." 
      callbackHandler.LicenseActivationProgress(this, new LicenseActivationProgressEventArgs { Status = Properties.Resources.LicenseManager_doActivateLicense_Trying_to_activate_your_license___ });

      Thread.Sleep(500); // to demonstrate that our message list takes considerable amount of time 

      // first connection attempt done with the proxy settings provided by the callback;
      // on a connection error a second attempt is made with the proxy settings fetched again
      string activationKey;
      try
      {
        licensingService.Proxy = callbackHandler.GetProxy();
        licensingService.Url = callbackHandler.ReplaceDefaultBackendUrl(licensingService.Url);
        try
        {
          var result = licensingService.ActivateLicense(new LicenseActivationActivateInformation
          {
            LicenseKey = CurrentKey,
            InstallationID = CurrentInstallationID,
            AdditionalInfos = getAdditionalInfos(callbackHandler.GetAdditionalValues()),
          });
          activationKey = result.ActivationKey;

        }
        catch (WebException)
        {
          // second chance...
          callbackHandler.LicenseActivationProgress(this, new LicenseActivationProgressEventArgs { Status = Properties.Resources.LicenseManager_doActivateLicense_Connection_error__Please_provide_proxy_server_if_present_ });

          licensingService.Proxy = callbackHandler.GetProxy();
          licensingService.Url = callbackHandler.ReplaceDefaultBackendUrl(licensingService.Url);

          var result = licensingService.ActivateLicense(new LicenseActivationActivateInformation
          {
            LicenseKey = CurrentKey,
            InstallationID = CurrentInstallationID,
            AdditionalInfos = getAdditionalInfos(callbackHandler.GetAdditionalValues()),
          });
          activationKey = result.ActivationKey;
        }
      }
      catch (Exception exc)
      {
        // final failure... opt out
        callbackHandler.LicenseActivationProgress(
          this, new LicenseActivationProgressEventArgs { Status = Properties.Resources.LicenseManager_doActivateLicense_Activation_failed_ });

        Thread.Sleep(500); // to demonstrate that our process list takes considerable amount of time  

        if (exc.GetType() == typeof(System.Web.Services.Protocols.SoapException))
        {
          var soapException = (System.Web.Services.Protocols.SoapException)exc;

          foreach(var parseField in ParseFields)
            if (soapException.Message.Contains(parseField))
            {
              var errorCodeString = soapException.Message.Substring(soapException.Message.IndexOf(parseField, StringComparison.Ordinal) + 
                parseField.Length, soapException.Message.IndexOf("]", StringComparison.Ordinal) - soapException.Message.IndexOf(parseField, StringComparison.Ordinal) - parseField.Length);
              var errorCode = (LicenseActivationFailedException.LicenseActivationFailedErrorCode)Enum.Parse(typeof(LicenseActivationFailedException.LicenseActivationFailedErrorCode), errorCodeString);
              throw new LicenseActivationFailedException(errorCode, Properties.Resources.LicenseManager_doActivateLicense_License_activation_failed_);
            }
        }

        throw;
      }

      // additional checks
      if (!string.IsNullOrEmpty(activationKey) && _currentKeyer != null && _currentKeyer.IsActivated(activationKey))
      {
        // final success...
        _currentActivationKey = activationKey;
      }
      else
      {
        throw new LicenseActivationFailedException(
          LicenseActivationFailedException.LicenseActivationFailedErrorCode.Unknown, Properties.Resources.LicenseManager_doActivateLicense_Invalid_activation_code_);
      }
    }

    public static bool IsFreewareLicense(string licenseKey)
    {
      return !string.IsNullOrEmpty(licenseKey) && licenseKey.StartsWith(PrefixTypes.ZP12F.ToString(), StringComparison.InvariantCultureIgnoreCase);
    }

    public static string GetFreewareLicense()
    {
      var keyerFactory = new KeyerFactory(AppHostKind.Producer);
      var keyer = keyerFactory.CreateAppropriateLicenseKeyer();

      return keyer.CreateKey(keyerFactory.FreewareKeyConfiguration);
    }

    private static InfoValue[] getAdditionalInfos(ICollection<KeyValuePair<string, string>> dic)
    {
      if (dic != null && dic.Count > 0)
      {
        return
          dic.Select(pair => new InfoValue { Key = pair.Key, Value = pair.Value }).
            ToArray();
      }
      else
      {
        return null;
      }
    }

    private void doDeactivateLicense(ILicensingCallback callbackHandler)
    {
      var licensingService = new LicensingAndActivationService
      {
        Url = "https://backend.example/12.5-beta/WebServices/LicensingAndActivationService.asmx",
      };

      // start information (1st entry) // "LicenseManager: trying to activate your license..."
      callbackHandler.LicenseActivationProgress(this, new LicenseActivationProgressEventArgs { Status = Properties.Resources.LicenseManager_doActivateLicense_Trying_to_activate_your_license___ });

      Thread.Sleep(500); // to demonstrate that our message list takes considerable amount time 

      // first connection attempt done with the proxy settings provided by the callback;
      // on a connection error a second attempt is made with the proxy settings fetched again
      try
      {
        licensingService.Proxy = callbackHandler.GetProxy();
        licensingService.Url = callbackHandler.ReplaceDefaultBackendUrl(licensingService.Url);
        try
        {
          licensingService.DeactivateLicense(new LicenseActivationDeactivateInformation
          {
            LicenseKey = CurrentKey,
            InstallationID = CurrentInstallationID,
          });
        }
        catch (WebException)
        {
          // second chance...
          callbackHandler.LicenseActivationProgress(this, new LicenseActivationProgressEventArgs { Status = Properties.Resources.LicenseManager_doActivateLicense_Connection_error__Please_provide_proxy_server_if_present_ });

          licensingService.Proxy = callbackHandler.GetProxy();
          licensingService.Url = callbackHandler.ReplaceDefaultBackendUrl(licensingService.Url);

          licensingService.DeactivateLicense(new LicenseActivationDeactivateInformation
          {
            LicenseKey = CurrentKey,
            InstallationID = CurrentInstallationID,
          });
        }
      }
      catch (Exception exc)
      {
        // final failure... opt out
        callbackHandler.LicenseActivationProgress(this, new LicenseActivationProgressEventArgs { Status = Properties.Resources.LicenseManager_doDeactivateLicense_Deactivation_failed_ });

        Thread.Sleep(500); // to demonstrate that our process list takes considerable amount of time  

        if (exc.GetType() == typeof(System.Web.Services.Protocols.SoapException))
        {
          var soapException = (System.Web.Services.Protocols.SoapException)exc;

          foreach (var parseField in ParseFields)
            if (soapException.Message.Contains(parseField))
            {
              var errorCodeString = soapException.Message.Substring(soapException.Message.IndexOf(parseField, StringComparison.Ordinal) +
                parseField.Length, soapException.Message.IndexOf("]", StringComparison.Ordinal) - soapException.Message.IndexOf(parseField, StringComparison.Ordinal) - parseField.Length);
              var errorCode = (LicenseActivationFailedException.LicenseActivationFailedErrorCode)Enum.Parse(typeof(LicenseActivationFailedException.LicenseActivationFailedErrorCode), errorCodeString);
              throw new LicenseActivationFailedException(errorCode, Properties.Resources.LicenseManager_doDeactivateLicense_License_deactivation_failed_);
            }
        }

        throw;
      }

      // final success... revert to freeware license..
      this.CreateSetFreewareLicense();
      this.StoreLicenseToPersistentStorage();
    }
    #endregion

    private string doCreateFreewareLicenseKey()
    {
      var keyerFactory = new KeyerFactory(doGetAppHostKind());
      var keyer = keyerFactory.CreateAppropriateLicenseKeyer();

      return keyer.CreateKey(keyerFactory.FreewareKeyConfiguration);
    }

    private string doCreateTimeLimitedLicenseKey()
    {
      var keyerFactory = new KeyerFactory(doGetAppHostKind());
      var keyer = keyerFactory.CreateAppropriateLicenseKeyer();

      return keyer.CreateKey(keyerFactory.TimeLimitedKeyConfiguration);
    }

    /// <summary>
    /// Whether the given feature is granted by the current license.
    /// Does not look at the actual usage, e.g. project folders, but
    /// only at the possibility to use them at all.
    /// </summary>
    public bool HasFeature(FeatureTypes featureType)
    {
      return _currentVersion.HasFeature(featureType);
    }

    /// <summary>
    /// Returns the allowed feature count.
    /// </summary>
    public int GetFeatureValue(FeatureTypes featureType)
    {
      return _currentVersion.GetFeatureValue(featureType);
    }

    /// <summary>
    /// Checks whether the feature may be used once more. Throws a LicensingException
    /// when the license limit is exceeded. This is especially suitable 
    /// in TopLevel exception handlers that display exception messages typically.
    /// </summary>
    public bool CheckFeatureLimit(FeatureTypes featureType)
    {
      return CheckFeatureLimit(featureType, false);
    }

    public bool CheckFeatureLimit(FeatureTypes featureType, bool throwIfHasNot)
    {
      var has = _currentVersion.HasFeature(featureType);
      var value = _currentVersion.GetFeatureValue(featureType);
      if (has && value < int.MaxValue)
      {
        var currentFeatureCount = (_appHostConnector == null) ? 0 
            : _appHostConnector.GetCurrentFeatureValue(featureType);
        if ((currentFeatureCount + 1) > value)
        {
          throw new LicensingException(
              LicensingException.LicensingExceptionTypes.LicenseLimitExceeded,
              new LicensingExceptionArgs
              {
                FeatureType = featureType,
                CurrentCount = currentFeatureCount,
                LicenseLimitCount = value,
              });
        }
        else
        {
          return true;
        }
      }
      else if (has && value == int.MaxValue)
      {
        return true;
      }
      else
      {
        if (throwIfHasNot)
        {
          throw new LicensingException(
              LicensingException.LicensingExceptionTypes.LicenseLimitExceeded,
              new LicensingExceptionArgs
              {
                FeatureType = featureType,                
                LicenseLimitCount = value,
              });
        }

        return false;
      }
    }

    internal static string AppSettingsKey
    {
      get
      {
        // license key value from app.config
        var appSettingsKey = ConfigurationManager.AppSettings["licenseKey"];
        if (!string.IsNullOrWhiteSpace(appSettingsKey))
        {
          return appSettingsKey.Trim();
        }

        return null;
      }
    }

    /// <summary>
    /// Returns the key string of the current license key.
    /// </summary>
    public string CurrentKey
    {
      get { return (_currentKeyer == null) ? null : _currentKeyer.GetKey(); }
    }

    /// <summary>
    /// Returns the current version object defining the versioning attributes.
    /// </summary>
    public Version CurrentVersion
    {
      get { return _currentVersion; }
    }

    public string CurrentVersionName
    {
      get { return (_currentVersion == null) ? null : _currentVersion.Name; }
    }

    /// <summary>
    /// Returns the hardware ID of the computer the license key
    /// was generated for. An empty string means the key is 
    /// not bound to a single machine.
    /// </summary>
    public string CurrentHardwareID
    {
      get { return (_currentKeyer == null) ? null : _currentKeyer.GetHardwareID(); }
    }

    public string CurrentInstallationID
    {
      get
      {
        try
        {
          return (_currentKeyer == null) ? string.Empty : _currentKeyer.GetInstallationID();
        }
        catch (InvalidKeyException)
        {
          return string.Empty; // freeware license case
        }
      }
    }

    /// <summary>
    /// Whether the current license key is valid at all
    /// and valid for the current host kind.
    /// </summary>
    public bool IsLicenseKeyValid
    {
      get
      {
        if (_currentKeyer == null)
        {
          return false;
        }

        // license minimum validity
        var isKeyValid = _currentKeyer.IsKeyValid(_currentKeyer.GetKey());

        if (_appHostConnector == null)
        {
          throw new Exception(@"No AppHostConnector interface connected.");
        }

        // host compatibility
        if (_currentVersion == null)
        {
          return false;
        }

        var isKeyValidForHostKind = _currentVersion.ValidAppHostKind == _appHostConnector.GetCurrentAppHostKind();

        return isKeyValid && isKeyValidForHostKind;
      }
    }

    public bool IsLicenseKeyActivated
    {
      get
      {
        return !string.IsNullOrEmpty(_currentActivationKey) && _currentKeyer != null && _currentKeyer.IsActivated(_currentActivationKey);
      }
    }

    public bool IsActivationRequired
    {
      get { return _currentKeyer != null && _currentKeyer.IsActivationRequired; }
    }

    public bool IsActivationToleranceExceeded
    {
      get
      {
        if (_currentKeyer != null)
        {
          DateTime expDate = _currentKeyer.GetActivationExpireDate();
          return expDate.Date < DateTime.Now.Date;
        }
        else
        {
          return false;
        }
      }
    }

    public bool IsTimeLimitedLicense
    {
      get { return _currentKeyer != null && _currentKeyer.IsTimeLimitedLicense; }
    }

    public bool IsTimeLimitExceeded
    {
      get
      {
        if (IsTimeLimitedLicense && _currentKeyer != null)
        {
          var expDate = _currentKeyer.GetLicenseExpireDate();
          return expDate.Date < DateTime.Now.Date;
        }

        return false;
      }
    }

    public DateTime LicenseExpirationDate
    {
      get { return _currentKeyer == null ? DateTime.MinValue : _currentKeyer.GetLicenseExpireDate().Date; }
    }

    public DateTime LicenseEnterDate
    {
      get { return _currentLicenseEnterDate; }
    }

    public DateTime LicenseActivationToleranceExpirationDate
    {
      get { return _currentKeyer == null ? DateTime.MinValue : _currentKeyer.GetActivationExpireDate(); }
    }

    /// <summary>
    /// Convert the current key (which should be checked before) to the associated
    /// version object.
    /// </summary>
    private void loadCurrentVersionFromLicense()
    {
      var versionFactory = new VersionFactory();
      _currentVersion = versionFactory.CreateVersionConfiguration(_currentKeyer);
    }
  }
}
