/*
 * Reads an optional JSON file of string settings from the misc settings folder and answers key
 * lookups from an in-memory copy. The first GetValue call loads the file through checkRead, which
 * fills _values with each top-level property, and later calls use that copy. StoreNewFile replaces
 * or deletes the file, clears the copy and resets _didRead, so the next lookup reads the new file.
 * Access to _values goes through _thisLock.
 */
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys.Json;
using ZetaShortPaths;
using System.Collections.Generic;
using System.IO;

namespace NorvoFen.RuntimeBase.App.AdditionalClientSettings;

public sealed class AdditionalClientSettingsController
{
    private readonly IAdditionalClientSettingsEnvironment _settingsEnvironment;

    public AdditionalClientSettingsController(IAdditionalClientSettingsEnvironment settingsEnvironment)
    {
        _settingsEnvironment = settingsEnvironment;
        _values = new Dictionary<string, string?>();
        _thisLock = new();
    }

    private static string SettingsFileName
    {
        get
        {
            return "additional-client-settings.json";
        }
    }

    private FileInfo? SettingsFilePath
    {
        get
        {
            return _settingsEnvironment.MiscSettingsFolderPath.CombineFile(SettingsFileName);
        }
    }

    /// <summary>
    /// Null or empty content deletes the file instead of writing it. For example, StoreNewFile("")
    /// removes the file, and a later GetValue finds no keys.
    /// </summary>
    public void StoreNewFile(string? content)
    {
        using var l = _thisLock.EnterScope();
        ProducerFileHelper.ErrorTolerantFileOperationProtector(() =>
        {
            if (string.IsNullOrEmpty(content))
            {
                SettingsFilePath.SafeDelete();
            }
            else
            {
                SettingsFilePath?.WriteAllText(content);
            }

            _values.Clear();
            _didRead = false;
        });
    }

    public bool GetValue(string key, out string? value)
    {
        using var l = _thisLock.EnterScope();
        checkRead();
        // Keys compare case-sensitively here, because _values uses the default string comparer.
        return _values.TryGetValue(key, out value);
    }

    private void checkRead()
    {
        if(_didRead)
        {
            return;
        }

        // The flag is set before reading, so a missing, unreadable or malformed file still counts
        // as read. It is not retried until StoreNewFile resets the flag.
        _didRead = true;

        using var l = _thisLock.EnterScope();
        _values.Clear();
        FileInfo? jsonFilePath = SettingsFilePath;

        if(jsonFilePath.SafeExists())
        {
            string? json = null;

            ProducerFileHelper.ErrorTolerantFileOperationProtector(() =>
                                                                   {
                                                                       json = jsonFilePath.CheckExists().ReadAllText(System.Text.Encoding.UTF8);
                                                                   });

            // If reading failed, json stays null and an empty string goes to the parser instead.
            JsonReadProtector.Protect(jsonFilePath, json ?? string.Empty, () =>
                                                                          {
                                                                              var jObj = JObject.Parse(json ?? string.Empty);

                                                                              foreach (var prop in jObj.Properties())
                                                                              {
                                                                                  // Indexer assignment means a repeated property name
                                                                                  // keeps its last value. Null is passed to ValueLazy
                                                                                  // as its argument.
                                                                                  _values[prop.Name] = prop.Value.ValueLazy<string?>(null);
                                                                              }
                                                                          });
        }
    }

    private bool _didRead;
    private readonly Dictionary<string, string?> _values;
    private readonly System.Threading.Lock _thisLock;
}
