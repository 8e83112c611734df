// The project's own progress sink of the legacy page copy (WebPage.CopyAndStoreDeepFrom), told once per copied page.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public interface IProgress
	{
		void OnProgress(object sender, EventArgs e);
	}
}
