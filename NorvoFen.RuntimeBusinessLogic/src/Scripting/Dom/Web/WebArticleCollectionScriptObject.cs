using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;


namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	/// <summary>
	/// Wraps an article collection for JScript. The items are converted once, when the wrapper is
	/// built.
	/// </summary>
	[ComVisible(true)]
	public class WebArticleCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebArticleCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebArticleCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebArticleCollection associatedObject) :
			base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Indexer. Allows access to the collection by means of an index. 
		/// </summary>

		public new WebArticleScriptObject this[int index]
		{
			// Uses "as", so an element of another type gives null here instead of throwing.
			get { return base[index] as WebArticleScriptObject; }
			set { base[index] = value; }
		}

		#endregion
		#region | Private methods |

		/// <summary>
		/// Convert array.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>
		/// <returns>Array with simplfied script objects.</returns>

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebArticle> associatedObject)
		{
			// Converts every article to a simplified script object, in the source order. An empty
			// source gives an empty list.
			ArrayList result = new ArrayList();
			foreach (var webArticle in associatedObject)
				result.Add(new SimplifiedWebArticleScriptObject(host, scriptContext, webArticle));
			return result;
		}

		#endregion
		#region | GetItem() |

		/// <summary>
		/// Get item.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>Item.</returns>

		public WebArticleScriptObject GetItem(int index)
		{
			// Uses a direct cast, so an element of another type throws InvalidCastException here,
			// unlike the indexer, which gives null.
			return (WebArticleScriptObject)base[index];
		}

		#endregion
	}
}
