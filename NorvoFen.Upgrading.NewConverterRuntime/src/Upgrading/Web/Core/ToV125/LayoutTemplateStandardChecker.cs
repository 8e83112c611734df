/*
 * Stops the upgrade of a project whose layout can't be mapped to a standard layout. Check throws
 * an exception marked for manual upgrade when no layout name is set, when the name is on the
 * discontinued list, or when neither the name nor its best-guess substitute exists exactly among
 * the standard layouts. Passing true skips all three checks.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125
{
	internal sealed class LayoutTemplateStandardChecker
	{
		private readonly ZlpDirectoryInfo _globalLayoutsFolderPath;
		private readonly ZlpDirectoryInfo _webProjectBaseFolderPath;
		private readonly string _layoutFolderName;

		public LayoutTemplateStandardChecker(ZlpDirectoryInfo globalLayoutsFolderPath, ZlpDirectoryInfo webProjectBaseFolderPath, string layoutFolderName)
		{
			_globalLayoutsFolderPath = globalLayoutsFolderPath;
			_webProjectBaseFolderPath = webProjectBaseFolderPath;
			_layoutFolderName = layoutFolderName;
		}

		/// <summary>
		/// Compared case-insensitively, so "popart" is refused as well.
		/// </summary>
		private static readonly string[] NoMoreExistingLayouts = { "Popart", "E-Business" };

		public void Check(bool disableCheckForAllowedLayout)
		{
			if (disableCheckForAllowedLayout == false)
			{
				if (string.IsNullOrEmpty(_layoutFolderName))
				{
					var exc = new Exception("Das Projekt kann nicht aktualisiert werden, weil kein Layout angegeben wurde.");
					MessageExceptionBoxHelper.MarkAsMustUpgradeManually(exc);
					throw exc;
				}

				var isNoMoreExistingLayout = NoMoreExistingLayouts.Any(l => l.EqualsNoCase(_layoutFolderName));
				if (isNoMoreExistingLayout)
				{
					var exc = new Exception($"Das Projekt kann nicht aktualisiert werden, weil es das nicht mehr unterstützte Layout '{_layoutFolderName}' verwendet.");
					MessageExceptionBoxHelper.MarkAsMustUpgradeManually(exc);
					throw exc;
				}

				var determiner = new BestGuessV125LayoutDeterminer(_globalLayoutsFolderPath, _webProjectBaseFolderPath);
				string _;
				// The suggested variant name returned through out is not needed here and is
				// discarded.
				var suggestedLayout = determiner.GuessV125Layout(_layoutFolderName, out _);
				var isExact = determiner.HasExactLayoutInV12(_layoutFolderName);

				// A non-standard name still passes when the layout guessed for it is itself an
				// exact standard layout; only when both lookups fail is the upgrade refused.
				if (!isExact && !determiner.HasExactLayoutInV12(suggestedLayout))
				{
					var exc = new Exception($"Das Projekt kann nicht aktualisiert werden, weil es das Nicht-Standard-Layout '{_layoutFolderName}' verwendet.");
					MessageExceptionBoxHelper.MarkAsMustUpgradeManually(exc);
					throw exc;
				}
			}
		}
	}
}
