/*
 * A generic function call: the request sends an API key, environment info and named pairs, and the
 * response returns named pairs only.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.TaskBarBuddy;

public sealed class TaskBarBuddyFunctionCallRequestApiModel
{
  public string ApiKey { get; set; }
  public TaskBarBuddyEnvironmentInfoApiModel EnvironmentInfo { get; set; }

  public TaskBarBuddyPairApiModel[] Data { get; set; }
}

public sealed class TaskBarBuddyFunctionCallResponseApiModel
{
  public TaskBarBuddyPairApiModel[] Data { get; set; }
}
