/*
 * Wraps web articles for scripts as SimplifiedWebArticleScriptObject when the collection is built.
 * Elements are reached through a typed indexer or GetItem, which differ in how they treat a
 * mismatched element.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebArticleCollectionScriptObject : BaseCollectionScriptObject
	{
		private readonly WebArticleCollection _associatedObject;

		public WebArticleCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebArticleCollection associatedObject)
			: base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		public WebArticleScriptObject this[int index]
		{
			// Uses "as", so an element that is not a WebArticleScriptObject reads as null here,
			// while GetItem throws InvalidCastException for it.
			get { return base[index] as WebArticleScriptObject; }
			set { base[index] = value; }
		}

		/// <summary>
		/// Konvertiert eine typisierte Collection in eine Javascript-verträgliche Collection
		/// </summary>
		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebArticle> associatedObject)
		{
			var list = new ArrayList();
			// Wrapping happens once, here, so the list is a snapshot of the articles at
			// construction time.
			foreach (var a in associatedObject) list.Add(new SimplifiedWebArticleScriptObject(host, scriptContext, a));
			return list;
		}

		public WebArticleScriptObject GetItem(int index)
		{
			return (WebArticleScriptObject) base[index];
		}
	}
}
