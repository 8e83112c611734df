/*
 * Maps an HTML form article between its flat value dictionary and typed models. Form-level
 * settings live under fixed keys. Each element's fields live under keys with a 1-based index
 * suffix, such as element-name-2, and element-count tells readers how many indexes to read.
 * Element types are stored as the text of each enum field's FormElementAttribute and mapped back
 * by matching that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

using ZetaShortPaths;

using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
 
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm
{
	public static class HtmlFormController
	{
		public static void PutModelToArticle(StringObjectDictionary values, HtmlFormModel model)
		{
			// Overwrites all eight form-level keys from the model.
			values["action_url"] = model.ActionUrl;
			values["element-count"] = model.ElementCount;
			values["email_address"] = model.EmailAddress;
			values["email_subject"] = model.EmailSubject;
			values["error_page_url"] = model.ErrorPageUrl;
			values["error_page_target"] = model.ErrorPageUrlTarget;
			values["success_page_url"] = model.SuccessPageUrl;
			values["success_page_target"] = model.SuccessPageUrlTarget;
		}
		
		
		/// <summary>
		/// Each key template has a {0} placeholder that makeField fills with the element's index.
		/// </summary>
		private static void PutModelToArticle(StringObjectDictionary values, HtmlFormElementModel model, int index)
		{
			values[makeField("element-id-{0}", index)] = model.ID;
			values[makeField("element-attributes-{0}", index)] = model.Attributes;
			values[makeField("element-default-{0}", index)] = model.DefaultValue;
			values[makeField("element-height-{0}", index)] = model.Height;
			values[makeField("element-ismultiline-{0}", index)] = model.IsMultiLine;
			values[makeField("element-isrequired-{0}", index)] = model.IsRequired;
			values[makeField("element-inputtype-{0}", index)] = model.InputType;
			values[makeField("element-name-{0}", index)] = model.Name;
			// The type is written as its attribute text rather than as the enum value, and getType
			// maps that text back when reading.
			values[makeField("element-type-{0}", index)] = getRawType(model.Type);
			values[makeField("element-width-{0}", index)] = model.Width;
			values[makeField("element-value-{0}", index)] = model.Value;
			values[makeField("element-data-{0}", index)] = model.Data;
		}


		public static HtmlFormModel GetModelFromArticle(StringObjectDictionary values)
		{
			HtmlFormModel model = new HtmlFormModel
			{
				ActionUrl = ConvertHelper.ToString(values.GetValueOrDefault("action_url")),
				ElementCount = ConvertHelper.ToInt32(values.GetValueOrDefault("element-count")),
				EmailAddress = ConvertHelper.ToString(values.GetValueOrDefault("email_address")),
				EmailSubject = ConvertHelper.ToString(values.GetValueOrDefault("email_subject")),
				ErrorPageUrl = ConvertHelper.ToString(values.GetValueOrDefault("error_page_url")),
				ErrorPageUrlTarget = ConvertHelper.ToString(values.GetValueOrDefault("error_page_target")),
				SuccessPageUrl = ConvertHelper.ToString(values.GetValueOrDefault("success_page_url")),
				SuccessPageUrlTarget = ConvertHelper.ToString(values.GetValueOrDefault("success_page_target"))
			};
			return model;
		}


		public static HtmlFormElementModel GetModelFromArticle(StringObjectDictionary values, int index)
		{
			HtmlFormElementModel result = new HtmlFormElementModel
			{
				ID = ConvertHelper.ToInt64(values.GetValueOrDefault(makeField("element-id-{0}", index))),
				Attributes = ConvertHelper.ToString(values.GetValueOrDefault(makeField("element-attributes-{0}", index))),
				DefaultValue = ConvertHelper.ToString(values.GetValueOrDefault(makeField("element-default-{0}", index))),
				Height = ConvertHelper.ToInt32(values.GetValueOrDefault(makeField("element-height-{0}", index))),
				IsMultiLine = ConvertHelper.ToBoolean(values.GetValueOrDefault(makeField("element-ismultiline-{0}", index))),
				IsRequired = ConvertHelper.ToBoolean(values.GetValueOrDefault(makeField("element-isrequired-{0}", index))),
				InputType = ConvertHelper.ToString(values.GetValueOrDefault(makeField("element-inputtype-{0}", index))),
				Name = ConvertHelper.ToString(values.GetValueOrDefault(makeField("element-name-{0}", index))),
				Type = getType(ConvertHelper.ToString(values.GetValueOrDefault(makeField("element-type-{0}", index)))),
				Width = ConvertHelper.ToInt32(values.GetValueOrDefault(makeField("element-width-{0}", index))),
				Value = ConvertHelper.ToString(values.GetValueOrDefault(makeField("element-value-{0}", index))),
				Data = ConvertHelper.ToString(values.GetValueOrDefault(makeField("element-data-{0}", index)))
			};
			return result;
		}


		public static HtmlFormElementModel[] GetModelsFromArticle(StringObjectDictionary values)
		{
			HtmlFormModel model = GetModelFromArticle(values);
			List<HtmlFormElementModel> models = new List<HtmlFormElementModel>();
			// Reads exactly element-count entries, starting at index 1. A count of 0 or less
			// yields an empty array.
			for (int i = 1; i <= model.ElementCount; i++)
			{
				models.Add(GetModelFromArticle(values, i));
			}
			return models.ToArray();
		}


		public static void PutModelsToArticle(StringObjectDictionary values, HtmlFormElementModel[] models)
		{
			if (models != null)
			{
				// Elements are written to indexes 1 through the array length, in array order.
				int index = 0;
				foreach (HtmlFormElementModel model in models)
				{
					PutModelToArticle(values, model, index + 1);
					index++;
				}
			}
			// The form-level values are read back and rewritten so that element-count matches the
			// new array, or 0 for null. Keys for indexes above the new count stay in the
			// dictionary, but GetModelsFromArticle no longer reads them.
			HtmlFormModel m = GetModelFromArticle(values);
			m.ElementCount = models != null ? models.Length : 0;
			PutModelToArticle(values, m);
		}
		
		
		private static HtmlFormElementType getType(string rawType)
		{
			// Matching ignores case. When no enum value's attribute text matches, FirstOrDefault
			// yields the enum's default value.
			return (Enum.GetValues(typeof(HtmlFormElementType)).Cast<HtmlFormElementType>().FirstOrDefault(e => 
				FormElementAttribute.Get(e).EqualsNoCase(rawType)));
		}


		private static string getRawType(HtmlFormElementType type)
		{
			return FormElementAttribute.Get(type);
		}


		private static string makeField(string key, int index)
		{
			// Example: makeField("element-id-{0}", 3) gives element-id-3.
			return string.Format(key, index);
		}
	}
}
