/*
 * Maps HTML form article settings between a StringObjectDictionary and the form and element
 * models. Form-level settings use fixed keys, and each element's keys end in its 1-based index.
 * "element-count" tells GetModelsFromArticle how many indices to read. Element types are stored as
 * the FormElementAttribute text of the enum value and parsed back by matching that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
{
    public class HtmlFormController
    {
        /// <summary>
        /// Writes every form-level setting and overwrites existing entries; the stored ElementCount
        /// decides how many elements GetModelsFromArticle reads back.
        /// </summary>
        public static void PutModelToArticle(
            StringObjectDictionary values,
            HtmlFormModel model)
        {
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
        /// Index 3 writes keys such as "element-name-3" and "element-type-3". Indices must stay
        /// 1-based and within element-count, or GetModelsFromArticle does not read the element
        /// back.
        /// </summary>
        public static void PutModelToArticle(
            StringObjectDictionary values,
            HtmlFormElementModel model, int index)
        {
            values[makeField("element-attributes-{0}", index)] = model.Attributes;
            values[makeField("element-default-{0}", index)] = model.DefaultValue;
            values[makeField("element-height-{0}", index)] = model.Height;
            values[makeField("element-ismultiline-{0}", index)] = model.IsMultiLine;
            values[makeField("element-isrequired-{0}", index)] = model.IsRequired;
            values[makeField("element-inputtype-{0}", index)] = model.InputType;
            values[makeField("element-name-{0}", index)] = model.Name;
            values[makeField("element-type-{0}", index)] = getRawType(model.Type);
            values[makeField("element-width-{0}", index)] = model.Width;
            values[makeField("element-value-{0}", index)] = model.Value;
        }

        public static HtmlFormModel GetModelFromArticle(
            StringObjectDictionary values)
        {
            return new HtmlFormModel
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
        }

        public static HtmlFormElementModel GetModelFromArticle(
            StringObjectDictionary values, int index)
        {
            return new HtmlFormElementModel
            {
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
            };
        }

        /// <summary>
        /// Reads elements 1 through ElementCount. A count of zero or less gives an empty array, and
        /// a count of 2 reads indices 1 and 2 only, even if higher-indexed keys exist.
        /// </summary>
        public static HtmlFormElementModel[] GetModelsFromArticle(StringObjectDictionary values)
        {
            var model = GetModelFromArticle(values);
            var list = new List<HtmlFormElementModel>();
            for (var i = 1; i <= model.ElementCount; i++)
            {
                list.Add(GetModelFromArticle(values, i));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the first enum value whose attribute text equals rawType, ignoring case; with no
        /// match, FirstOrDefault gives the enum's default value.
        /// </summary>
        private static HtmlFormElementType getType(string rawType)
        {
            return
                Enum.GetValues(typeof(HtmlFormElementType))
                    .Cast<HtmlFormElementType>()
                    .FirstOrDefault(e => FormElementAttribute.Get(e).EqualsNoCase(rawType));
        }

        private static string getRawType(HtmlFormElementType type)
        {
            return FormElementAttribute.Get(type);
        }

        /// <summary>
        /// key carries a {0} placeholder filled with the index, e.g. "element-width-{0}" and 2 give
        /// "element-width-2".
        /// </summary>
        private static string makeField(string key, int index)
        {
            return string.Format(key, index);
        }
    }
}
