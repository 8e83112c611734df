/*
 * Null-tolerant extension setters for a render GUI, log target or progress log target; a null
 * receiver is ignored.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

public static class RenderGuiExtensions
{
	public static void SetPageCount(this IRenderGui rg, int add)
	{
		if (rg == null) { return; }

		// The value replaces the page count; nothing is added.
		rg.PageCount = add;
	}

	public static void SetAutoBreak(this ILogTarget rg, bool autoBreak)
	{
		if (rg == null) { return; }

		rg.AutoBreak = autoBreak;
	}

	public static void SetUser(this IProgressLogTarget rg, IProgressLogTargetUser user)
	{
		if (rg == null) { return; }

		rg.User = user;
	}
}
