/*
 * Holds one HTML snippet. Title is the source file name without extension and Html is the file's
 * text, both settable only within this assembly.
 */
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.HtmlFragments
{
	public sealed class HtmlFragment
	{
		public string Title { get; internal set; }
		public string Html { get; internal set; }
	}
}
