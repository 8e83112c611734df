using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Xml;
using JetBrains.Annotations;
using NorvoFen.AppVersion;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Configuration;

/// <summary>
/// Holds a key/value map loaded once from the host's external file and written back whole on each
/// change.
/// </summary>
public class RuntimeBaseConfiguration
{
  // state: initialized lazily from assembly title metadata — changes when ApplicationTitle is first accessed.
  [AllowNull]
  [MaybeNull]
  private static string? _applicationTitle;

  // state: assembly title metadata — identifies the application in UI and messages.
  // category: assembly metadata infallible — operation: fetch application title from assembly metadata.
  public static string ApplicationTitle
  {
    get
    {
      if (_applicationTitle == null)
      {
        // Requires an AssemblyTitleAttribute on the assembly of AppVersionInfo; indexing [0]
        // throws when there is none.
        var title =
          typeof(AppVersionInfo)
            .Assembly
            .GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]
            as AssemblyTitleAttribute;
        if (title != null)
          _applicationTitle = title.Title;
      }

      return _applicationTitle!;
    }
  }

  // state: external configuration map — loaded lazily from the external configuration file.
  private Dictionary<string, string>? _externalConfig;

  // state: row update zero-records status flag.
  public bool RowUpdatedZeroRecordsAffectedChangeStatus
  {
    get
    {
      checkReadExternalConfiguration();
      if (_externalConfig == null)
        _externalConfig = new Dictionary<string, string>();
      _externalConfig.TryGetValue(nameof(RowUpdatedZeroRecordsAffectedChangeStatus), out var xml);
      return ConvertHelper.ToBoolean(xml);
    }
    private set
    {
      checkReadExternalConfiguration();
      if (_externalConfig == null)
        _externalConfig = new Dictionary<string, string>();
      // Stored as "True" or "False".
      _externalConfig[nameof(RowUpdatedZeroRecordsAffectedChangeStatus)] = value.ToString(CultureInfo.InvariantCulture);
      checkWriteExternalConfiguration();
    }
  }

  // state: row update zero-records status to apply.
  public UpdateStatus RowUpdatedZeroRecordsAffectedUpdateStatusToSet
  {
    get
    {
      checkReadExternalConfiguration();
      if (_externalConfig == null)
        _externalConfig = new Dictionary<string, string>();
      _externalConfig.TryGetValue(nameof(RowUpdatedZeroRecordsAffectedUpdateStatusToSet), out var xml);
      return ConvertHelper.ToEnum<UpdateStatus>(xml, UpdateStatus.ErrorsOccurred);
    }
    private init
    {
      checkReadExternalConfiguration();
      if (_externalConfig == null)
        _externalConfig = new Dictionary<string, string>();
      _externalConfig[nameof(RowUpdatedZeroRecordsAffectedUpdateStatusToSet)] = value.ToString();
      checkWriteExternalConfiguration();
    }
  }

  // state: startup behaviour.
  public StartupBehaviour StartupBehaviour { get => _startupBehaviour == StartupBehaviour.Default ? StartupBehaviour.LoadLastProject : _startupBehaviour; set { _startupBehaviour = value; saveSettings(); } }

  // state: config persistence — stable constructor state.
  public RuntimeBaseConfiguration(IConfigurationFilePathProvider host) // state: host has no defaults — supplied by the application shell.
  {
    _host = host;
    // Writes stay off while the two properties below are assigned to themselves. GenericDisposer
    // turns them on when the block ends.
    _writeConfig = false;

    // database update features
    using (new GenericDisposer(() => { _writeConfig = true; }))
    {
      // Self-assignment reads the file once and stores each getter's result back into the map, so
      // both keys are present when the file is next written.
      RowUpdatedZeroRecordsAffectedChangeStatus = RowUpdatedZeroRecordsAffectedChangeStatus;
      RowUpdatedZeroRecordsAffectedUpdateStatusToSet = RowUpdatedZeroRecordsAffectedUpdateStatusToSet;
    }

    int value = ConvertHelper.ToInt32(PersistanceHelper.RestoreValue(nameof(StartupBehaviour)), (int) StartupBehaviour.LoadLastProject);
    // A stored number not defined in StartupBehaviour falls back to LoadLastProject. The getter
    // also maps Undefined to it.
    _startupBehaviour = Enum.IsDefined(typeof(StartupBehaviour), value) ? (StartupBehaviour) value : StartupBehaviour.LoadLastProject;
  }

  private readonly IConfigurationFilePathProvider _host;
  // state: collection - empty.
  private readonly List<string> _tempFilesToDelete = new();
  // state: internal startup behaviour.
  private StartupBehaviour _startupBehaviour;
  // state: deferred external config write - prevents repeated file writes over progressive configuration reads.
  private bool _writeConfig;
  // state: mutex — thread synchronization.
  private readonly Lock _thisLock = new();

  // category: cleanup - cleans up temp files to delete.
  // operation: Deletion of the temp files to delete.
  public void Finish()
  {
    // The list is not cleared, so a second call tries the same deletions again.
    foreach (var fileName in _tempFilesToDelete)
      ZspSafeFileOperations.SafeDeleteFile(fileName);
  }

  // category: application title resolution — operation: replace application title placeholder.
  public static string? ReplaceApplicationTitle(string? searchInside)
  {
    if (string.IsNullOrEmpty(searchInside))
      return searchInside;

    // Case-sensitive, every occurrence: "About {ApplicationTitle}" becomes "About " followed by
    // the title.
    return searchInside.Replace("{ApplicationTitle}", ApplicationTitle);
  }

  // category: settings cleanup — operation: add a temporary file to the list of files to delete.
  public void AddTempFileToDelete(string filePath)
  {
    // Duplicates are kept; nothing is deleted until Finish.
    _tempFilesToDelete.Add(filePath);
  }

  // category: load settings from configuration file — operation: reads configuration value for key.
  [PublicAPI]
  public string? ReadConfigurationValue(string key)
  {
    checkReadExternalConfiguration();

    if (_externalConfig == null)
      _externalConfig = new Dictionary<string, string>();

    _externalConfig.TryGetValue(key, out var value);

    return value;
  }

  // category: persist configuration values — persisting configuration value for key.
  public void PersistConfigurationValue(string key, string value)
  {
    checkReadExternalConfiguration();

    if (_externalConfig == null)
      _externalConfig = new Dictionary<string, string>();

    // Overwrites any existing key. The whole map is then written to the file unless writes are
    // off.
    _externalConfig[key] = value;

    checkWriteExternalConfiguration();
  }

  // category: load external configuration from file — operation: loads XML external configuration file.
  private void checkReadExternalConfiguration()
  {
    // The file is read only while the map is null, so later changes to the file are not picked up
    // by this instance.
    if (_externalConfig == null)
    {
      _externalConfig = new Dictionary<string, string>();
      var file = _host.ExternalConfigurationFilePath;
      if (file?.Exists == true)
      {
        // A missing or blank file leaves the map empty.
        var xml = UnicodeString.ReadTextFile(_host.ExternalConfigurationFilePath, out var encoding);
        if (!string.IsNullOrWhiteSpace(xml))
        {
          NorvoFenXmlHelper.ProtectOutOfMemoryException(() =>
          {
            var doc = XmlHelper.CreateDocument();
            doc.LoadXml(xml);

            var nl = doc.SelectNodes("/settings/add");
            if (nl != null)
            {
              foreach (XmlNode node in nl)
              {
                if (node.Attributes != null)
                {
                  XmlHelper.ReadAttribute(out string? key, node.Attributes["key"]);
                  XmlHelper.ReadAttribute(out string? value, node.Attributes["value"]);
                  // Nodes without a key are skipped; for a repeated key the last one wins.
                  if (key != null)
                    _externalConfig[key] = value!;
                }
              }
            }
          },
              () => $"XML length {xml.Length}.");
        }
      }
    }
  }

  // category: persist external configuration to file — operation: writes XML to external configuration file.
  private void checkWriteExternalConfiguration()
  {
    using var ts = _thisLock.EnterScope();

    // Stays false until the constructor's using block ends, so construction never writes the file.
    if (!_writeConfig)
      return;
    // An appSettings switch that turns off all writes to this file.
    if (ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["dontWriteExternalConfiguration"]))
      return;

    checkReadExternalConfiguration();
    var doc = XmlHelper.CreateDocument();
    var config = doc.CreateElement("settings");
    doc.AppendChild(config);

    if (_externalConfig != null)
    {
      // Every entry is rewritten, including keys this class never reads itself.
      foreach (var key in _externalConfig.Keys)
      {
        XmlElement add = doc.CreateElement("add");
        add.SetAttribute("key", key);
        add.SetAttribute("value", _externalConfig[key]);
        config.AppendChild(add);
      }
    }

    var file = _host.ExternalConfigurationFilePath;
    if (file != null)
    {
      // The settings are saved to a temporary file first; the old file is replaced only once that
      // save succeeded. Only UnauthorizedAccessException is ignored; any other save error reaches
      // the caller.
      var tempFilePath = file.FullName + ".tmp";
      try
      {
        doc.Save(tempFilePath);
        file.SafeDelete();
        System.IO.File.Move(tempFilePath, file.FullName);
      }
      catch (UnauthorizedAccessException ex)
      {
        LogAndTraceHelper.LogWarn(ex, $"Ignoring exception while storing external configuration file „{file.FullName}“.");
      }
    }
  }

  // state: save settings
  private void saveSettings() => PersistanceHelper.SaveValue(nameof(StartupBehaviour), (int) _startupBehaviour);

}
