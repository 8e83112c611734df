/*
 * Script-facing article wrapper that adds yes/no checks over the wrapped article's name and its
 * values collection. Null, empty and whitespace-only text count as missing, and each Is...Empty
 * member negates its Has... counterpart.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SimplifiedWebArticleScriptObject : WebArticleScriptObject
	{
		#region Constructors

		public SimplifiedWebArticleScriptObject(AppHost.IRuntimeBusinessLogicHost host, ScriptContext scriptContext, Webbing.PageItems.Articles.WebArticle associatedObject)
			: base(host, scriptContext, associatedObject)
		{
		}

		#endregion



		#region Instance Properties

		public bool HasName
		{
			get
			{
				return !string.IsNullOrWhiteSpace(this.AssociatedObject.Name);
			}
		}

		public bool IsNameEmpty
		{
			get
			{
				return !this.HasName;
			}
		}
		#endregion



		#region Instance Methods

		public bool HasValue(string name)
		{
			object o = this.AssociatedObject.Values.GetValue(name);

			// A value counts as present when its ToString text is non-blank, so a stored 0 or
			// false still counts as present.
			return (o != null) && !string.IsNullOrWhiteSpace(o.ToString());
		}

		public bool IsValueEmpty(string name)
		{
			return !this.HasValue(name);
		}

		public bool IsValueTrue(string name)
		{
			object o = this.AssociatedObject.Values.GetValue(name);

			// A missing key gives false before any conversion runs, and any other object is passed
			// to ConvertHelper.ToBoolean.
			return (o != null) && Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(o);
		}

		#endregion
	}
}
