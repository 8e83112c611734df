/*
 * Turns a form asset into output text. Three text-macro templates are expanded through nested
 * dispatchers, their %-placeholders are filled from the asset, and the validation part is returned
 * ahead of the form body. The fields come from a form grid rendered with the same dispatcher and
 * context. Two static helpers split and join semicolon lists.
 */
using System;
using System.Collections.Generic;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {

	/// <summary>
	/// Provides rendering for form-assets
	/// </summary>
	public class FormAssetRenderer {

		/// <summary>
		/// Construct an instance
		/// </summary>
		public FormAssetRenderer (IRenderEnvironment environment, RenderDispatcher dispatcher, RenderingContext context)
		{
			_environment = environment;
			_dispatcher = dispatcher;
			_context = context;
		}

		/// <summary>
		/// Does the real renderer work !
		/// </summary>
		public string RenderFormAsset (WebFormAsset formAsset)
		{
			// A null or empty asset yields an empty string, so neither the validation text nor the
			// body is emitted.
			if (DBObjectBase.IsNullOrEmpty (formAsset)) {
				return string.Empty;
			}

			string bodyText = "#text(Form_Body)";
			string validateBodyText = "#text(Form_Validate_Body)";
			string validateRowText = "#text(Form_Validate_Items)";

			// The constructor expands the macros and writes the result back through the ref
			// argument. Each dispatcher sits one nesting level below _dispatcher.
			new RenderDispatcher (_dispatcher, _context, ref bodyText);
			new RenderDispatcher (_dispatcher, _context, ref validateBodyText);
			new RenderDispatcher (_dispatcher, _context, ref validateRowText);

			string formId = Convert.ToString (formAsset.ID);
			string requiredCheckStrings = string.Empty;

			// Only required elements add a row. %ID and %FIELD are replaced right after each
			// append, so a field at OrderPosition 2 gets %FIELD "3".
			foreach (var elem in formAsset.Elements) {
				if (elem.IsRequired) {
					requiredCheckStrings += validateRowText;
					string fieldId = Convert.ToString (elem.OrderPosition + 1);
					requiredCheckStrings = requiredCheckStrings.Replace ("%ID", formId);
					requiredCheckStrings = requiredCheckStrings.Replace ("%FIELD", fieldId);
					requiredCheckStrings += Environment.NewLine;
				}
			}

			// %ID is filled before the collected rows go in at %s. With no required elements, %s
			// becomes empty.
			validateBodyText = validateBodyText.Replace ("%ID", formId);
			validateBodyText = validateBodyText.Replace ("%s", requiredCheckStrings);
			string js = validateBodyText;

			bodyText = bodyText.Replace ("%ID", formId);
			bodyText = bodyText.Replace ("%ACTION", formAsset.ActionUrl);
			bodyText = bodyText.Replace ("%EMAIL", formAsset.EMailAddress);
			bodyText = bodyText.Replace ("%TITLE", formAsset.EMailSubject);

			// If a URL resolves to a known page, the link is rebuilt from the site's WWW address
			// and that page's output path. Otherwise the URL is used as entered.
			string successPageID = WebHelper.ExtractObjectIDString (formAsset.SuccessPageUrl, ObjectType.Page);
			string errorPageId = WebHelper.ExtractObjectIDString (formAsset.ErrorPageUrl, ObjectType.Page);

			WebPage successPage = _environment.WebProject.PageManager.GetPageByObjectID (successPageID);
			WebPage errorPage = _environment.WebProject.PageManager.GetPageByObjectID (errorPageId);

			string successPageUrl;
			if (DBObjectBase.IsNullOrEmpty (successPage)) {
				successPageUrl = formAsset.SuccessPageUrl;
			}
			else {
				successPageUrl = PathHelper.CombineVirtual (
					_environment.WebProject.Settings.WwwAddress,
					_environment.WebProject.PageManager.GetVirtualRelativePageOutputFilePath (
						successPage,
						_environment.TemplateProject,
						_environment.Engine.VersioningVersion)
				);
			}

			string errorPageUrl;
			if (DBObjectBase.IsNullOrEmpty (errorPage)) {
				errorPageUrl = formAsset.ErrorPageUrl;
			}
			else {
				errorPageUrl = PathHelper.CombineVirtual (
					_environment.WebProject.Settings.WwwAddress,
					_environment.WebProject.PageManager.GetVirtualRelativePageOutputFilePath (
						errorPage,
						_environment.TemplateProject,
						_environment.Engine.VersioningVersion)
				);
			}

			bodyText = bodyText.Replace ("%SUCCESS", successPageUrl);
			bodyText = bodyText.Replace ("%ERROR", errorPageUrl);

			StringStringDictionary formParams = new StringStringDictionary ();

			// The grid is configured through string parameters: the asset's grid template and one
			// column.
			formParams ["grid-template"] = formAsset.GridTemplateName;
			formParams ["cols"] = "1";
			formParams ["rows"] = "0";

			RenderGrid formGrid = new RenderFormGrid (_dispatcher, _context, formAsset);
			formGrid.FillFromParams (formParams);

			string formText = formGrid.Render ();

			bodyText = bodyText.Replace ("%s", formText);
			// The result is the validation text, a newline, and then the body with the rendered
			// grid at %s.
			js += Environment.NewLine + bodyText;
			return js;
		}

		/// <summary>
		/// Splits Email addresses to a generic-list
		/// </summary>
		public static List<string> SplitListValues (string text)
		{
			List<string> items = new List<string> ();

			if (!string.IsNullOrEmpty (text) && text.Trim ().Length > 0) {
				// Splits on semicolons and line breaks, trims each piece and drops empty ones, so
				// "a; ;b\r\nc" gives "a", "b", "c".
				string[] itemList = text.Trim ().Split (new char[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				string task;
				foreach (string item in itemList) {
					task = item.Trim ();
					if (!string.IsNullOrEmpty (task))
						items.Add (task);
				}
			}

			return items;
		}

		/// <summary>
		/// does the reverse of SplitListValues
		/// </summary>
		public static string JoinListValues (List<string> values)
		{
			// Null maps to null and an empty list to an empty string. Any other list is joined
			// with semicolons, so split-then-join turns line breaks into ';'.
			if (values == null)
				return null;

			if (values.Count <= 0)
				return string.Empty;

			return string.Join (";", values.ToArray ());
		}

		/// <summary>
		/// _dispatcher is the parent of the nested dispatchers, and _context is passed to them and
		/// to the form grid.
		/// </summary>
		readonly IRenderEnvironment _environment;
		readonly RenderDispatcher _dispatcher;
		readonly RenderingContext _context;
	}

}
