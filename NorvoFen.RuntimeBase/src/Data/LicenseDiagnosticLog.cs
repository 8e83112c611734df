using System.Globalization;
using System.Reflection;
using System.Text;

namespace NorvoFen.RuntimeBase.Data;

public sealed class LicenseDiagnosticLog
{
  /// <summary>
  /// Cap per log file: 256 * 1024 = 262144 bytes. An event that would push the file past it is
  /// dropped whole, not truncated.
  /// </summary>
  private const long MaximumFileSize = 256 * 1024;
  /// <summary>
  /// Number of day-old files kept after the 14-day purge. Files younger than a day are never
  /// counted.
  /// </summary>
  private const int MaximumCompletedFiles = 30;
  private static readonly UTF8Encoding Utf8WithoutBom = new(false);
  /// <summary>
  /// createCurrent catches everything itself, so Value yields either a working log or an inert one.
  /// </summary>
  private static readonly Lazy<LicenseDiagnosticLog> CurrentInstance = new(createCurrent);
  private readonly string _directory;
  private readonly string _filePath;
  private readonly object _sync = new();
  private readonly string _session = Guid.NewGuid()
                                         .ToString("N", CultureInfo.InvariantCulture);
  private readonly string _processRole = getProcessRole();
  private readonly string _version = getVersion();

  public static LicenseDiagnosticLog Current
  {
    get
    {
      try
      {
        return CurrentInstance.Value;
      }
      catch
      {
        // An instance from the private constructor has no file path, so every write on it returns
        // at once.
        return new LicenseDiagnosticLog();
      }
    }
  }

  /// <summary>
  /// On a blank directory, or any failure creating it or building the path, both fields stay null
  /// and the instance logs nothing.
  /// </summary>
  public LicenseDiagnosticLog(string directory)
  {
    try
    {
      if (string.IsNullOrWhiteSpace(directory))
        return;
      Directory.CreateDirectory(directory);
      _directory = directory;
      // _session is set by its field initializer before this body runs. UTC time, process id and
      // session together keep two processes, or two instances in one process, from sharing a file.
      _filePath = Path.Combine(directory, $"license-{DateTime.UtcNow:yyyyMMddTHHmmssfffZ}-{Environment.ProcessId}-{_session}.log");
      // Runs before the first write, so this instance's own file does not exist yet and cannot be
      // removed here.
      cleanup();
    }
    catch
    {
      _directory = null;
      _filePath = null;
    }
  }

  private LicenseDiagnosticLog() { } // state: defaults — null directory/file path; all writes become no-op.

  public void StorageSnapshot(string stage, string scope, string path)
  {
    // category: diagnostic best-effort — operation: snapshot storage and record compact status
    try
    {
      if (string.IsNullOrWhiteSpace(path))
      { write("storage-snapshot", fields(("stage", stage), ("scope", scope), ("path", path), ("state", "missing"))); return; }
      // A path that names a directory is reported as blocked rather than read as a file.
      if ((File.GetAttributes(path) & FileAttributes.Directory) != 0)
      { write("storage-snapshot", fields(("stage", stage), ("scope", scope), ("path", path), ("state", "blocked"))); return; }
      var info = new FileInfo(path);
      write("storage-snapshot", fields(("stage", stage), ("scope", scope), ("path", path), ("state", "present"), ("bytes", info.Length.ToString(CultureInfo.InvariantCulture)), ("lastWriteUtc", info.LastWriteTimeUtc.ToString("O", CultureInfo.InvariantCulture))));
    }
    catch (FileNotFoundException)
    { write("storage-snapshot", fields(("stage", stage), ("scope", scope), ("path", path), ("state", "missing"))); }
    catch (DirectoryNotFoundException)
    { write("storage-snapshot", fields(("stage", stage), ("scope", scope), ("path", path), ("state", "missing"))); }
    catch (Exception error)
    { write("storage-snapshot", fields(("stage", stage), ("scope", scope), ("path", path), ("state", "blocked")) + exceptionFields(error)); }
  }

  public void ValueAccess(string operation, string scope, string name, object? value, bool storageAvailable, Exception? error = null)
  {
    // category: diagnostic best-effort — operation: classify a critical value without exposing its content
    try
    {
      // Only the known names are mapped; any other name is logged as "unknown", so caller-supplied
      // names never reach the file.
      var field = name switch { "LicenseKey" => "LicenseKey", "LicenseEnterDate" => "LicenseEnterDate", "LicenseActivationCode" => "LicenseActivationCode", "licenseKey" => "settings-licenseKey", _ => "unknown" };
      // Precedence is error, then unavailable storage, then null, then empty or non-empty string,
      // then non-string. The value itself is never written.
      var state = error != null ? "error" : !storageAvailable ? "unavailable" : value == null ? "missing" : value is string s ? s.Length == 0 ? "empty" : "present" : "non-string";
      write("value-access", fields(("operation", operation), ("scope", scope), ("field", field), ("storage", storageAvailable ? "available" : "unavailable"), ("value", state)) + (error == null ? string.Empty : exceptionFields(error)));
    }
    catch { } // throws: nothing — diagnostic write preserves its caller's persistence behaviour.
  }

  public void Failure(string stage, string scope, Exception error, int? retryCount = null, string? decision = null)
  {
    // category: diagnostic best-effort — operation: record a failing lifecycle stage with stable exception metadata
    try { write("failure", fields(("stage", stage), ("scope", scope), ("retry", retryCount?.ToString(CultureInfo.InvariantCulture)), ("decision", decision)) + exceptionFields(error)); }
    catch { } // throws: nothing — diagnostics must never change product lifecycle behaviour.
  }

  public void State(string stage, bool hasVersion, bool isFreeware, bool keyPresent)
  {
    // category: diagnostic best-effort — operation: expose only stable booleans from the consolidated state
    try { write("state", fields(("stage", stage), ("hasVersion", boolean(hasVersion)), ("isFreeware", boolean(isFreeware)), ("keyPresent", boolean(keyPresent)))); }
    catch { } // throws: nothing — diagnostics must not change lifecycle or user behaviour.
  }

  private static LicenseDiagnosticLog createCurrent()
  {
    // category: lifecycle diagnostics — operation: construct the per-user feature-versioned log
    try
    {
      var version = Assembly.GetEntryAssembly()?.GetName().Version;
      // Only major and minor select the folder, so 16.3.2 and 16.3.7 share "16.3" and its cleanup.
      var featureVersion = version == null ? "unknown" : $"{version.Major}.{version.Minor}";
      var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      if (string.IsNullOrWhiteSpace(appData)) return new LicenseDiagnosticLog();
      return new LicenseDiagnosticLog(Path.Combine(appData, "NorvoFen", "LicenseDiagnostics", featureVersion));
    }
    catch { return new LicenseDiagnosticLog(); } // throws: intentionally nothing — diagnostics are inert on any path failure.
  }


  private void write(string eventName, string eventFields)
  {
    // category: diagnostic best-effort — operation: append one complete, size-bounded TSV event without content values
    try
    {
      if (_filePath == null) return;
      // Common fields come first and every field ends with a tab, so a line is a run of
      // tab-separated name=value pairs.
      var line = fields(("utc", DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture)), ("pid", Environment.ProcessId.ToString(CultureInfo.InvariantCulture)), ("thread", Environment.CurrentManagedThreadId.ToString(CultureInfo.InvariantCulture)), ("process", _processRole), ("version", _version), ("session", _session), ("event", eventName)) + eventFields + Environment.NewLine;
      var lineBytes = Utf8WithoutBom.GetByteCount(line);
      lock (_sync)
      {
        // The size check and the append share one lock so two threads cannot both pass the check
        // and overshoot the cap. Other instances use other files.
        if ((File.Exists(_filePath) ? new FileInfo(_filePath).Length : 0) + lineBytes > MaximumFileSize) return;
        File.AppendAllText(_filePath, line, Utf8WithoutBom);
      }
    }
    catch { } // throws: intentionally nothing — diagnostics must never change lifecycle or user behaviour.
  }

  private void cleanup()
  {
    // category: diagnostic best-effort — operation: remove expired or excess completed files without touching the active process file
    try
    {
      if (_directory == null) return;
      var now = DateTime.UtcNow;
      // First pass: anything not written for more than 14 days.
      foreach (var removable in new DirectoryInfo(_directory).GetFiles("license-*.log").Where(file => now - file.LastWriteTimeUtc > TimeSpan.FromDays(14)))
        tryDelete(removable);
      // Second pass: of files idle for at least a day, keep the 30 most recently written and
      // delete the rest. The directory is listed again so files removed above are not counted.
      foreach (var excess in new DirectoryInfo(_directory).GetFiles("license-*.log").Where(file => now - file.LastWriteTimeUtc >= TimeSpan.FromDays(1)).OrderByDescending(file => file.LastWriteTimeUtc).Skip(MaximumCompletedFiles))
        tryDelete(excess);
    }
    catch { } // throws: intentionally nothing — diagnostics must never change product lifecycle behaviour.
  }

  private static void tryDelete(FileInfo file)
  {
    // category: diagnostic best-effort — operation: delete one old diagnostic file without affecting the launching process
    try { file.Delete(); }
    catch { } // throws: intentionally nothing — another process may still be reading this old diagnostic file.
  }

  private static string exceptionFields(Exception error) => fields(("exception", error.GetType().FullName), ("hresult", $"0x{error.HResult:X8}"));

  private static string fields(params (string Name, string? Value)[] values)
  {
    var result = new StringBuilder();
    foreach (var value in values) result.Append(value.Name).Append('=').Append(sanitize(value.Value)).Append('\t');
    return result.ToString();
  }


  private static string sanitize(string? value)
  {
    if (value == null) return "null";
    // Escaping CR, LF and tab keeps each event on one line and each field in its own column.
    var text = value.Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
    // Values longer than 1024 characters are cut after escaping, so the escapes count toward the
    // limit.
    return text.Length <= 1024 ? text : text[..1024];
  }

  // state: stable boolean serialization — emits the exact diagnostic tokens regardless of the process culture.
  private static string boolean(bool value) => value ? "true" : "false";

  // state: best-effort process identity — falls back to the current process name, then an explicit unknown marker.
  private static string getProcessRole()
  {
    try { return Assembly.GetEntryAssembly()?.GetName().Name ?? System.Diagnostics.Process.GetCurrentProcess().ProcessName; }
    catch { return "unknown"; }
  }

  // state: best-effort product version — falls back to an explicit unknown marker when metadata is unavailable.
  private static string getVersion()
  {
    try { return Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown"; }
    catch { return "unknown"; }
  }
}
