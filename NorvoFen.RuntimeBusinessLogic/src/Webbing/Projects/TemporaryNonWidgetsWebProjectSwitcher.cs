using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

/// <summary>
/// Sets <see cref="WebProject.TemporaryNonWidgetsWebProject"/> for the time of a using block and puts the
/// earlier value back when disposed.
/// </summary>
public sealed class TemporaryNonWidgetsWebProjectSwitcher : IDisposable
{
	private readonly WebProject _previous;

	public TemporaryNonWidgetsWebProjectSwitcher(WebProject newNonWidgetsWebProject)
	{
		_previous = WebProject.TemporaryNonWidgetsWebProject;
		WebProject.TemporaryNonWidgetsWebProject = newNonWidgetsWebProject;
	}

	public void Dispose()
	{
		WebProject.TemporaryNonWidgetsWebProject = _previous;
	}
}
