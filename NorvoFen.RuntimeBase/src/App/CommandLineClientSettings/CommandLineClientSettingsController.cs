/*
 * Loads a JSON settings file named by the -settingsfile=path command-line pair and answers
 * case-insensitive key lookups from it. The file is read once, on the first GetValue with a
 * non-empty key, and the result is cached for the life of this instance. Reading and parsing
 * follow the same steps as the additional client settings file.
 */
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBase.Sys.Json;
using ZetaShortPaths;
using System;
using System.Collections.Generic;
using System.IO;
using NorvoFen.RuntimeBase.App;

namespace NorvoFen.RuntimeBase.App.CommandLineClientSettings;

public sealed class CommandLineClientSettingsController
{
    private bool _didRead;
    private readonly Dictionary<string, string?> _values = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);
    private readonly System.Threading.Lock _thisLock = new();

    private static FileInfo? SettingsFilePath
    {
        get
        {
            var cli = ProducerCommandLineInfo.Current;

            // The path comes from ProducerCommandLineInfo's name=value pairs. Without that pair
            // there is no file, and every lookup returns false. A relative path resolves against
            // the current directory.
            string? v = cli.GetValue("settingsfile");

            return v != null ? new FileInfo(v) : null;
        }
    }

    public bool GetValue(string key, out string? value)
    {
        // Empty keys return false before the lock is taken or the file is read.
        if (string.IsNullOrEmpty(key))
        {
            value = null;
            return false;
        }

        using var l = _thisLock.EnterScope();
        checkRead();
        return _values.TryGetValue(key, out value);
    }

    private void checkRead()
    {
        if (_didRead)
        {
            return;
        }

        // The flag is set before reading, so a failed or missing read is not retried.
        _didRead = true;

        using var l = _thisLock.EnterScope();
        _values.Clear();
        FileInfo? jsonFilePath = SettingsFilePath;

        if (jsonFilePath.SafeExists())
        {
            string? json = null;

            ProducerFileHelper.ErrorTolerantFileOperationProtector(() =>
                                                                   {
                                                                       json = jsonFilePath.CheckExists().ReadAllText(System.Text.Encoding.UTF8);
                                                                   });

            JsonReadProtector.Protect(jsonFilePath, json ?? string.Empty, () =>
                                                                          {
                                                                              var jObj = JObject.Parse(json ?? string.Empty);

                                                                              foreach (var prop in jObj.Properties())
                                                                              {
                                                                                  _values[prop.Name] = prop.Value.ValueLazy<string?>(null);
                                                                              }
                                                                          });
        }
    }
}
