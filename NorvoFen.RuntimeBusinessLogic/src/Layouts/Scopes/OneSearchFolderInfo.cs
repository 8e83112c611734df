/*
 * Pairs a folder scope with the directories searched for it. Scope is fixed after initialisation,
 * while Folders can be replaced. The debugger shows the paths joined by semicolons.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

using System.Diagnostics;
using System.IO;
using System.Linq;

[DebuggerDisplay("{foldersForDebugger}, {Scope}")]
public sealed class OneSearchFolderInfo
{
	public FolderScope Scope { get; internal init; }

	public DirectoryInfo[] Folders { get; internal set; }

	private string foldersForDebugger
	{
		get
		{
			if(Folders != null)
			{
				return string.Join(";", Folders.Select(f => f.FullName));
			}
			return string.Empty;
		}
	}
}
