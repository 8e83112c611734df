/*
 * Lightweight folder summary: ID, name and whether child pages exist.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
public sealed class WebProjectFolderCompact {
	public int ID {
		get;
		set;
	}

	public string Name {
		get;
		set;
	}

	public bool HasChildPages {
		get;
		set;
	}
}
}
