/*
 * Holds a partial's text, file name and full path.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Partials;

public sealed class Partial
{
	public string Text
	{
		get;
		set;
	}

	public string FileName
	{
		get;
		set;
	}

	public string FilePath
	{
		get;
		set;
	}
}
