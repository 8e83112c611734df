/*
 * One server file from a listing: its size and two relative paths.
 */
namespace TordaLor.ClientRuntime
  {
  public class RemoteFileInfo
    {
    public string RelativeFilePathToRequestedFolder { get; set; }
    public string RelativeFilePathToRoot { get; set; }
    public long FileSize { get; set; }
    }
  }
