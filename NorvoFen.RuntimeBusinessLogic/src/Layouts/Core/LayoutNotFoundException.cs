using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

/// <summary>
/// Die Ausnahme, die auftritt, wenn ein Layout gesucht wird, es aber nicht gefunden werden konnte.
/// </summary>
[Serializable]
public class LayoutNotFoundException : Exception
{
	private readonly string? _layoutName;

	/// <summary>
	/// Copies name and project from another instance and keeps it as the inner exception.
	/// </summary>
	public LayoutNotFoundException(LayoutNotFoundException cloneFrom) : base(cloneFrom.Message, cloneFrom)
	{
		_layoutName = cloneFrom.LayoutName;
		WebProject = cloneFrom.WebProject;
	}


	public LayoutNotFoundException(string layoutName)
	{
		this._layoutName = layoutName;
	}

	public LayoutNotFoundException(string layoutName, string message) : base(message)
	{
		this._layoutName = layoutName;
	}

	public LayoutNotFoundException(string layoutName, string message, Exception inner) : base(message, inner)
	{
		this._layoutName = layoutName;
	}


	/// <summary>
	/// Ruft den Namen des gesuchten Layouts ab.
	/// </summary>
	public string? LayoutName => _layoutName;

	/// <summary>
	/// Typed as object and set only within this assembly.
	/// </summary>
	public object? WebProject { get; internal set; }

	/// <summary>
	/// Meldung, die die aktuelle Ausnahme beschreibt.
	/// </summary>
	public override string Message
	{
		get
		{
			// With a layout name the message is built from the resource text and the name,
			// overriding any message passed to the constructor.
			if (!string.IsNullOrEmpty(_layoutName))
			{
				return string.Format(Resources.LayoutNotFoundException_LayoutNotFound, _layoutName);
			}
			return base.Message;
		}
	}
}
