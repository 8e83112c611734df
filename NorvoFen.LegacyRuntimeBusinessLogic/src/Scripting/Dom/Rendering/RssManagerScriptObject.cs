/*
 * Exposes the RSS manager to scripts as "RssManager". It reports whether RSS must be generated,
 * reads and sets the latest build date, and lists feed information for a page or for a project
 * folder. Script arguments are unwrapped to domain objects, and the call uses this script
 * context's store information. Each result is wrapped in a new collection script object.
 */
#region

using System;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering
{
	[ComVisible(true)]
	public class RssManagerScriptObject : BaseScriptObject
	{
		private readonly RssManager _associatedObject;

		public RssManagerScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RssManager associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public bool NeedGenerateRss
		{
			get { return this._associatedObject.NeedGenerateRss; }
		}

		public DateTime LatestBuildDate
		{
			get { return this._associatedObject.LatestBuildDate; }
			// Writes straight through to the wrapped manager, so later readers of the manager see
			// the new date.
			set { this._associatedObject.LatestBuildDate = value; }
		}

		public override string NameForScript
		{
			get { return "RssManager"; }
		}

		public RssFeedInformationCollectionScriptObject GetAllFeedInfos(WebPageScriptObject scopePage)
		{
			// A null scopePage throws when its AssociatedObject is read, before the manager is
			// called.
			return new RssFeedInformationCollectionScriptObject(Host, RealScriptContext, this._associatedObject.GetAllFeedInfos(scopePage.AssociatedObject, RealScriptContext.ContextStoreInformation));
		}

		public RssFeedInformationCollectionScriptObject GetAllFeedInfosForProjectFolder(WebProjectFolderScriptObject projectFolder, WebPageScriptObject scopePage)
		{
			return new RssFeedInformationCollectionScriptObject(Host, RealScriptContext, this._associatedObject.GetAllFeedInfosForProjectFolder(projectFolder.AssociatedObject, scopePage.AssociatedObject, RealScriptContext.ContextStoreInformation));
		}
	}
}
