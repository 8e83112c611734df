/*
 * Clone copies every property into a new instance, the ID included, so the copy carries the same
 * ID as its source.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm
{
	public static class HtmlFormElementModelExtensions
	{
		public static HtmlFormElementModel Clone(this HtmlFormElementModel model)
		{
			// Every property is a string, a number, a boolean or the enum, so the copy shares no
			// mutable object with the source.
			HtmlFormElementModel result = new HtmlFormElementModel
			{
				ID = model.ID,
				Attributes = model.Attributes,
				DefaultValue = model.DefaultValue,
				Type = model.Type,
				Width = model.Width,
				Height = model.Height,
				IsMultiLine = model.IsMultiLine,
				IsRequired = model.IsRequired,
				InputType = model.InputType,
				Name = model.Name,
				Value = model.Value,
				Data = model.Data
			};
			return result;
		}
	}
}
