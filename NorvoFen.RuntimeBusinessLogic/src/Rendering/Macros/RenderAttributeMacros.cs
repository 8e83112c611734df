/*
 * Replaces #attribute(name) and #html(name) macros in template text with the value of the current
 * page's attribute of that name. Before it is inserted, the value is run through a new
 * RenderDispatcher. A missing or empty attribute removes the macro, and only the #attribute form
 * also logs a warning. Static helpers expose the pattern and look up global attributes, inherited
 * attributes and the footer link without an instance.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
	public class RenderAttributeMacros : RenderMacrosBase
	{
		/// <summary>
		/// Group 1 is the macro name and group 2 the attribute name, which may be wrapped in single
		/// quotes: #attribute('title') gives "attribute" and "title".
		/// </summary>
		private const string Searchpattern = @"#(attribute|html)\(\s*\'?([^'\)]+)\'?\s*\)";

		private readonly IRuntimeBusinessLogicHost _host;

		private readonly Regex _rx = new Regex(Searchpattern);

		public RenderAttributeMacros(
			IRuntimeBusinessLogicHost host,
			RenderDispatcher dispatcher,
			RenderingContext context,
			IRenderingInputOutputContexts inputOutputContexts)
			: base(dispatcher, context, inputOutputContexts)
		{
			_host = host;
		}

		public static string SearchPattern
		{
			get { return Searchpattern; }
		}


		protected override string DoProcess(string textToProcess)
		{
			// This cheap ordinal substring test lets text that contains neither macro skip the
			// regex and the stop check.
			if (textToProcess.IndexOf("#attribute(", StringComparison.Ordinal) >= 0 ||
				textToProcess.IndexOf("#html(", StringComparison.Ordinal) >= 0)
			{
				Engine.Gui.CheckAsyncStopProcessing();

				MatchCollection matches = _rx.Matches(textToProcess);

				foreach (Match m in matches)
				{
					List<Group> matchGroups = ProducerStringHelper.GetEffectiveMatchGroups(m);

					string macroName = matchGroups[1].Value;
					string attributeName = matchGroups[2].Value;

					WebAttribute attr = doGetAttributeByName(attributeName);

					// Only #attribute warns about a missing attribute. A missing #html target is
					// removed without a message.
					if (EmptyHelper.IsNullOrEmpty(attr) && macroName != "html" && Log != null)
					{
						Log.LogWarning(string.Format(
							Resources.Str_RenderAttributeMacros_CannotReplaceAttribute,
							attributeName));
					}

					if (EmptyHelper.IsNullOrEmpty(attr))
					{
						// String.Replace swaps every occurrence of the matched text. A macro that
						// appears more than once is therefore handled on its first match, and its
						// later matches find nothing left to replace.
						textToProcess = textToProcess.Replace(m.Value, string.Empty);
					}
					else
					{
						string attrValue = attr.Value;
						// attrValue is passed by ref, so the text inserted below is whatever the
						// dispatcher leaves in the variable.
						new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref attrValue);
						textToProcess = textToProcess.Replace(m.Value, attrValue);
					}
				}
			}
			return textToProcess;
		}

		public static string GetGlobalAttribute(WebProject project, string attributeName)
		{
			return project.AttributeManager.LookupGlobalAttributeValue(attributeName);
		}

		public static WebAttribute GetInheritedAttribute(WebPage page, string attributeName)
		{
			return page.GetInheritedAttribute(attributeName);
		}

		private WebAttribute doGetAttributeByName(string attributeName)
		{
			// A null or empty name yields null, which DoProcess treats as a missing attribute and
			// removes.
			if (string.IsNullOrEmpty(attributeName))
			{
				return null;
			}
			return WebPage.GetAttributeByName(attributeName);
		}

		public static string GetNorvoFenFooterLink()
		{
			// Placeholder 0 of the resource format gets an opening anchor tag with class "zp",
			// built from two resource strings for href and title. Placeholder 1 gets the closing
			// tag.
			return string.Format(Resources.RenderAttributeMacros_getNorvoFenFooterLink_made_with__0_NorvoFen_Desktop_CMS_1_,
				string.Format(@"<a href=""{0}"" title=""{1}"" class=""zp"">",
					Resources.RenderAttributeMacros_getNorvoFenFooterLink_http___www_norvofen_com_index_html,
					Resources.RenderAttributeMacros_getNorvoFenFooterLink_Create_your_own_website_with_Desktop_CMS),
					"</a>");
		}

		protected override void DoInitialize()
		{
		}
	}
}
