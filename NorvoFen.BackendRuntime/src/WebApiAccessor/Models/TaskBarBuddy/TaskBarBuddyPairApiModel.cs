/*
 * A named value that can carry text, raw bytes, or both.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.TaskBarBuddy;

public sealed class TaskBarBuddyPairApiModel
{
  public string Name { get; set; }
  public string Value { get; set; }
  public byte[] ValueBinary { get; set; }
}
