/*
 * A settable data holder that pairs the runtime references for a layout creation with the scope
 * and name that get persisted.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Create;

using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using global::NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using global::NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

/// <summary>
/// Input for creating a layout; only Scope and LayoutName are serialized.
/// </summary>
public sealed class LayoutCreationInformation
{
  /// <summary>
  /// Ignored by JSON, so a deserialized instance leaves this and the two properties below null
  /// until the caller sets them.
  /// </summary>
  [JsonIgnore]
  public Cancelable Cancelable { get; set; }

  [JsonIgnore]
  public IGlobalFolderEnvironment GlobalFolderEnvironment { get; set; }

  [JsonIgnore]
  public WebProject Project { get; set; }

  public FolderScope Scope { get; set; }

  public string LayoutName { get; set; }
}
