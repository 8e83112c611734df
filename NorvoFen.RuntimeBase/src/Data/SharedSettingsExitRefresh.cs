/*
 * Reloads the global and then the user settings storage from disk at shutdown, after checking that
 * each file exists and parses as XML, with diagnostic snapshots before and after, or a logged
 * failure.
 */
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBase.Data;

public static class SharedSettingsExitRefresh
{
  /// <summary>
  /// Short-circuit: a failed global refresh skips the user one, and a null storage counts as
  /// success.
  /// </summary>
  public static bool TryRefresh(PersistentXmlFilePairStorage? @global, PersistentXmlFilePairStorage? user) => refresh(@global, "global") && refresh(user, "user");

  private static bool refresh(PersistentXmlFilePairStorage? storage, string scope)
  {
    // category: settings refresh at exit — operation: validate the settings file and reload the storage from it
    if (storage == null) return true;
    var diagnostics = LicenseDiagnosticLog.Current;
    diagnostics.StorageSnapshot("before-exit-refresh", scope, storage.FilePath);
    try
    {
      // A blank or missing path throws, so it ends in the same logged false result as a parse
      // error.
      if (string.IsNullOrWhiteSpace(storage.FilePath) || !File.Exists(storage.FilePath)) throw new FileNotFoundException("Shared settings file is missing before shutdown refresh.");
      // ReadWrite sharing lets the read proceed while another handle writes; the parsed document
      // is discarded.
      using (var stream = new FileStream(storage.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (var reader = new StreamReader(stream, Encoding.UTF8))
        new XmlDocument { XmlResolver = null }.LoadXml(reader.ReadToEnd());
      storage.AsyncStore = false;
      storage.RefreshFromFile();
      diagnostics.StorageSnapshot("after-exit-refresh", scope, storage.FilePath);
      return true;
    }
    catch (Exception error) // throws: nothing — failure is recorded and reported as false.
    {
      diagnostics.Failure("exit-refresh-failed", scope, error);
      return false;
    }
  }
}
