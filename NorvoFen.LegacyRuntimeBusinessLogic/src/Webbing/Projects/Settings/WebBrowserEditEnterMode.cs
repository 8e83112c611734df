#if !BLOCK_FORMWORK


using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	public enum WebBrowserEditEnterMode
	{
		BR,
		P
	}
}

#endif
