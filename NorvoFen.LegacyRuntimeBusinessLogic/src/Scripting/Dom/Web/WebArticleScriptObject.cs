/*
 * Script view of a web article that exposes its template name, excerpt and values to scripts under
 * the name CurrentArticle. It casts the inherited page item to WebArticle, and the simplified
 * article subclass builds its checks on that typed access.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WebArticleScriptObject : SimplifiedWebPageItemScriptObject
	{
		#region Constructors

		public WebArticleScriptObject(AppHost.IRuntimeBusinessLogicHost host, ScriptContext scriptContext, Webbing.PageItems.Common.WebPageItem associatedObject)
			: base(host, scriptContext, associatedObject)
		{
		}

		#endregion



		#region Instance Properties

		public override string NameForScript
		{
			get
			{
				return "CurrentArticle";
			}
		}



		public string ItemTemplateName
		{
			get
			{
				return this.AssociatedObject.ItemTemplateName;
			}
		}

		public NorvoFen.CommonInterfaces.StringObjectDictionary Values
		{
			get
			{
				// Each read constructs a new StringObjectDictionary from the article's values
				// rather than returning the article's own collection.
				return new CommonInterfaces.StringObjectDictionary(this.AssociatedObject.Values);
			}
		}

		public string Excerpt
		{
			get
			{
				return this.AssociatedObject.Excerpt;
			}
		}



		protected Webbing.PageItems.Articles.WebArticle AssociatedObject
		{
			get
			{
				// The constructor accepts any WebPageItem, so members that read this cast throw
				// InvalidCastException when the item is not a WebArticle.
				return (Webbing.PageItems.Articles.WebArticle)((object)(base.AssociatedObject));
			}
		}

		#endregion



		#region Instance Methods

		public object GetValue(string key)
		{
			// Returns the stored object unconverted through the values indexer.
			return this.AssociatedObject.Values[key];
		}
		#endregion
	}
}
