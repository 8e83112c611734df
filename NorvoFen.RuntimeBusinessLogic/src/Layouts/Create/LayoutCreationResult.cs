/*
 * Reports the folder name and path that CreateLayout actually used.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Create;

using System.IO;

public sealed class LayoutCreationResult
{
  public string LayoutName { get; set; }

  public DirectoryInfo LayoutFolderPath { get; set; }
}
