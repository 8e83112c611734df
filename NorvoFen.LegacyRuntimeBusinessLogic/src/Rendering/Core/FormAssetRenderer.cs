/*
 * Renders a web form asset into text by expanding three text macros through the render dispatcher,
 * filling their %-placeholders with form values, and embedding a grid rendering of the form's
 * elements. The returned string is the validation block, a newline, then the form body. Two static
 * helpers convert between separator-delimited text and string lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
	public class FormAssetRenderer
	{
		readonly RenderingContext _context;
		readonly RenderDispatcher _dispatcher;
		readonly IRenderEnvironment _environment;
		readonly IRuntimeBusinessLogicHost _host;
		readonly IRenderingInputOutputContexts _inputOutputContexts;

		public FormAssetRenderer(IRuntimeBusinessLogicHost host,
		                         IRenderEnvironment environment,
		                         RenderDispatcher dispatcher,
		                         RenderingContext context,
		                         IRenderingInputOutputContexts inputOutputContexts)
		{
			_host = host;
			_environment = environment;
			_dispatcher = dispatcher;
			_inputOutputContexts = inputOutputContexts;
			_context = context;
		}

		public string RenderFormAsset(WebFormAsset formAsset)
		{
			// A null or empty asset renders as an empty string, before any macro is expanded.
			if (formAsset.IsNullOrEmpty())
			{
				return String.Empty;
			}

			// Each template starts as a single #text macro reference and becomes the expanded
			// template text once it is dispatched below.
			var strBody = "#text(Form_Body)";
			var strValidateBody = "#text(Form_Validate_Body)";
			var strValidateItems = "#text(Form_Validate_Items)";

			// The constructor processes the string passed by ref at once and writes the result
			// back, so after these three calls each variable holds its expanded template; the
			// dispatcher objects themselves are discarded.
			new RenderDispatcher(_host, _dispatcher, _context, _inputOutputContexts, ref strBody);
			new RenderDispatcher(_host, _dispatcher, _context, _inputOutputContexts, ref strValidateBody);
			new RenderDispatcher(_host, _dispatcher, _context, _inputOutputContexts, ref strValidateItems);
			
			var formID = Convert.ToString(formAsset.ID);
			var validateItemsRendered = String.Empty;

			foreach (var item in formAsset.Elements)
			{
				// Only required elements get a validation entry, so a form without required
				// elements leaves the entry list empty.
				if (item.IsRequired)
				{
					validateItemsRendered += strValidateItems;

					// Field numbers are one-based: an element at OrderPosition 0 is referenced as
					// field 1.
					var strFieldToValidate = Convert.ToString(item.OrderPosition + 1);

					// The replacements run over the whole accumulated string, but earlier entries
					// have already lost their placeholders, so only the copy just appended
					// changes.
					validateItemsRendered = validateItemsRendered.Replace("%ID", formID);
					validateItemsRendered = validateItemsRendered.Replace("%FIELD", strFieldToValidate);
					validateItemsRendered += Environment.NewLine;
				}
			}

			strValidateBody = strValidateBody.Replace("%ID", formID);
			// %s receives the joined validation entries, each ending with a newline.
			strValidateBody = strValidateBody.Replace("%s", validateItemsRendered);

			var strOutput = strValidateBody;
			strBody = strBody.Replace("%ID", formID);
			strBody = strBody.Replace("%ACTION", formAsset.ActionUrl);
			strBody = strBody.Replace("%TITLE", formAsset.EMailSubject);
			// The global attribute disable-encrypted-form-email-address decides the address: when
			// it converts to true the plain address is used, otherwise the encrypted one.
			strBody = strBody.Replace("%EMAIL", _environment.WebProject.AttributeManager.LookupGlobalAttributeValue("disable-encrypted-form-email-address").ToBoolean() ? formAsset.EMailAddress : formAsset.EncryptedEMailAddress);

			// The page IDs are extracted from the configured URLs so that a URL pointing at a
			// project page can be rebuilt as that page's published address.
			var successPageID = WebHelper.ExtractObjectIDString(formAsset.SuccessPageUrl, ObjectType.Page);
			var errorPageID = WebHelper.ExtractObjectIDString(formAsset.ErrorPageUrl, ObjectType.Page);

			var successPage = _environment.WebProject.PageManager.GetPageByObjectID(successPageID);
			var errorPage = _environment.WebProject.PageManager.GetPageByObjectID(errorPageID);

			string successUrl;

			// When no page is found for the ID, the configured URL is used as written.
			if (successPage.IsNullOrEmpty())
			{
				successUrl = formAsset.SuccessPageUrl;
			}
			else
			{
				// A found page becomes an absolute URL: the site address with protocol combined
				// with the page's relative output path.
				successUrl = ZlpPathHelper.CombineVirtual(_environment.WebProject.SettingsGeneral.WwwAddressWithProtocol,
				                                          _environment.WebProject.PageManager.
				                                          	GetVirtualRelativePageOutputFilePath(successPage,
				                                          	                                     _environment.TemplateProject,
				                                          	                                     true));
			}

			string errorUrl;

			if (errorPage.IsNullOrEmpty())
			{
				errorUrl = formAsset.ErrorPageUrl;
			}
			else
			{
				errorUrl = ZlpPathHelper.CombineVirtual(_environment.WebProject.SettingsGeneral.WwwAddressWithProtocol,
				                                        _environment.WebProject.PageManager.
				                                        	GetVirtualRelativePageOutputFilePath(errorPage,
				                                        	                                     _environment.TemplateProject,
				                                        	                                     true));
			}

			strBody = strBody.Replace("%SUCCESS", successUrl);
			strBody = strBody.Replace("%ERROR", errorUrl);

			// The grid uses the form's grid template name and a single column.
			var parameters = new StringStringDictionary();
			parameters["grid-template"] = formAsset.GridTemplateName;
			parameters["cols"] = "1";
			parameters["rows"] = "0";

			RenderGrid grid = new RenderFormGrid(_host, _dispatcher, _context, _inputOutputContexts, formAsset);
			grid.FillFromParameters(parameters);

			var rendered = grid.Render();
			// The grid rendering is inserted at %s in the form body, after all the other
			// placeholders have been filled.
			strBody = strBody.Replace("%s", rendered);

			strOutput += Environment.NewLine;
			strOutput += strBody;

			return strOutput;
		}

		/// <summary>
		/// Splits list values.
		/// semicolon, carriage return and line feed are considered as separators in the input text.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static List<string> SplitListValues(string text)
		{
			// Null, empty or whitespace-only input yields an empty list; for example "a; b\r\nc;;"
			// yields "a", "b" and "c", with blanks and surrounding spaces removed.
			var result = new List<string>();

			if (!string.IsNullOrEmpty(text))
			{
				if (text.Trim().Length > 0)
				{
					// semicolon, carriage return and line feed
					result.AddRange(text.Trim().Split(new[]
					                                  	{
					                                  	    ';',
					                                  	    '\r',
					                                  	    '\n'
					                                  	},
					                                  StringSplitOptions.RemoveEmptyEntries).
					                	Select(s => s.Trim()).
					                	Where(t => !string.IsNullOrEmpty(t)));
				}
			}

			return result;
		}

		/// <summary>
		/// Creates a string representation of the input list.
		/// <para>The separator used is the semicolon.</para>
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public static string JoinListValues(List<string> values)
		{
			// Null input returns null and an empty list returns an empty string; for example "a"
			// and "b" become "a;b".
			if (values == null)
			{
				return null;
			}
			else
			{
				if (values.Count > 0)
				{
					return String.Join(";", values.ToArray());
				}
				else
				{
					return String.Empty;
				}
			}
		}
	}
}
