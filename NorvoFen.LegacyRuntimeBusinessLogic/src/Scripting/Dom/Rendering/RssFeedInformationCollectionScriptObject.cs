/*
 * Wraps RSS feed information records for scripts: each record is turned into an
 * RssFeedInformationScriptObject once, when the collection wrapper is constructed, and the
 * resulting list goes to the base collection class.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering
{
	[ComVisible(true)]
	public class RssFeedInformationCollectionScriptObject : BaseCollectionScriptObject
	{
		private readonly RssFeedInformationCollection _associatedObject;

		public RssFeedInformationCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, RssFeedInformationCollection associatedObject)
			: base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Konvertiert eine typisierte Collection in eine Javascript-verträgliche Collection
		/// </summary>
		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<RssFeedInformation> associatedObject)
		{
			// Runs inside the base constructor call, before this constructor's body. The new
			// ArrayList is a snapshot, so records added to the source later do not appear, and a
			// null source makes the foreach throw.
			var list = new ArrayList();
			foreach (var tm in associatedObject) list.Add(new RssFeedInformationScriptObject(host, scriptContext, tm));
			return list;
		}
	}
}
