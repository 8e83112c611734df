/*
 * Gives scripts a read-only view of one RSS feed: its scope page, source page, feed file URL and
 * path, and feed name and URL. Values are read from the wrapped record on each access, and pages
 * are returned as SimplifiedWebPageScriptObject.
 */
#region

using System.Runtime.InteropServices;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering
{
	[ComVisible(true)]
	public class RssFeedInformationScriptObject : BaseScriptObject
	{
		private readonly RssFeedInformation _associatedObject;

		public RssFeedInformationScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RssFeedInformation associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public WebPageScriptObject ScopePage
		{
			// Builds a new wrapper on every read, so two reads of ScopePage or PageFrom give
			// distinct objects.
			get { return new SimplifiedWebPageScriptObject(base.Host, RealScriptContext, this._associatedObject.ScopePage); }
		}

		public WebPageScriptObject PageFrom
		{
			get { return new SimplifiedWebPageScriptObject(base.Host, RealScriptContext, this._associatedObject.PageFrom); }
		}

		public string RssFileUrl
		{
			get { return this._associatedObject.RssFileUrl; }
		}

		public ZlpFileInfo RssFilePath
		{
			get { return this._associatedObject.RssFilePath; }
		}

		public string RssFeedName
		{
			get { return this._associatedObject.RssFeedName; }
		}

		public string RssFeedUrl
		{
			get { return this._associatedObject.RssFeedUrl; }
		}

		public override string NameForScript
		{
			get { return "RssFeedInformation"; }
		}
	}
}
