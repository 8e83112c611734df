using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build
{
	/// <summary>
	/// The build parameters of the controllers that run without a GUI (full rebuild, single page).
	/// </summary>
	internal sealed class HelperBuildParameterInfo : BuildParameterInfo
	{
		public HelperBuildParameterInfo(WebProject webProject, StoreInformation storeInformation, IRenderingInputOutputContexts inputOutputContexts, bool isRebuild)
			: base(webProject, storeInformation, isRebuild, inputOutputContexts)
		{
		}

		/// <summary>
		/// Without a GUI there is nothing to report progress to, so the asynchronous path just
		/// runs synchronously.
		/// </summary>
		protected override void DoAsyncCheckAndSetVisibilities(WebDependencyManager mgr, CheckAndSetVisibilityMode visibilityMode)
		{
			DoCheckAndSetVisibilities(mgr, visibilityMode);
		}
	}
}
