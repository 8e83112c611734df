/*
 * Shared base for the simplified page-item script wrappers, adding layout queries on top of
 * WebPageItemScriptObject. The constructor is protected, so instances come only through subclasses
 * such as WebArticleScriptObject.
 */
using System;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SimplifiedWebPageItemScriptObject : WebPageItemScriptObject
	{
		#region Constructors

		protected SimplifiedWebPageItemScriptObject(AppHost.IRuntimeBusinessLogicHost host, ScriptContext scriptContext, Webbing.PageItems.Common.WebPageItem associatedObject)
			: base(host, scriptContext, associatedObject)
		{
		}

		#endregion




		public int ParagraphColumnCount
		{
			get
			{
				WebParagraph paragraph = this.AssociatedObject.Paragraph;
				// An item with no paragraph has zero columns; otherwise the columns are looked up
				// by paragraph ID through the project's ParagraphManager, and a null result also
				// gives zero.
				if (paragraph == null) return 0;

				WebParagraphColumnCollection cols = paragraph.WebProject.ParagraphManager.GetParagraphColumns(paragraph.ID);

				if (cols != null)
					return cols.Count;
				else
					return 0;
			}
		}


		public bool IsInArea(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				return false;

			string areaName = this.AreaNameIntelligent;
			if (string.IsNullOrWhiteSpace(areaName))
				return false;

			// Only the requested name is run through BeautifyAreaName, while AreaNameIntelligent
			// is compared as is and case is ignored, so both must be non-blank to match.
			string k = Webbing.PageItems.Common.WebPageItem.BeautifyAreaName(name);

			return string.Equals(areaName, k, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
