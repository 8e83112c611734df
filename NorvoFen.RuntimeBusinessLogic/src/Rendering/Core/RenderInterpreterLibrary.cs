/*
 * Exposes a COM-visible object that render scripts reach as "Library", bundling string, HTML and
 * URL helpers, nested rendering, logging and flow-control calls. Most helpers forward to path and
 * string helper classes. RenderText installs a fresh RenderInterpreter as the environment's
 * plug-in, dispatches the text through either the rendering context or the current page, and then
 * restores the previous plug-in. RenderPageItem and RenderPageItemByObjectID build on RenderText
 * by wrapping a page item in generated one-cell area grid markup.
 */
using System;
using System.Text;
using System.Diagnostics;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;
using NorvoFen.RuntimeBusinessLogic.Gui;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class RenderInterpreterLibrary : IScriptObject
	{
		readonly IRuntimeBusinessLogicHost _host;
		readonly IRenderEnvironment _environment;

		/// <summary>
		/// Set only by the first constructor; hasRenderingContext reads it to choose how RenderText
		/// dispatches.
		/// </summary>
		RenderingContext    _context;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInterpreterLibrary"/> class.
		/// </summary>
		public RenderInterpreterLibrary(IRuntimeBusinessLogicHost host, IRenderEnvironment environment, RenderingContext context)
		{
			_host			= host;
			_environment    = environment;
			_context        = context;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderInterpreterLibrary"/> class.
		/// </summary>
		public RenderInterpreterLibrary(IRuntimeBusinessLogicHost host, IRenderEnvironment environment)
		{
			_host			= host;
			_environment	= environment;
		}

		/// <summary>
		/// Read through the engine on each call, so it reflects the current output information
		/// rather than a value captured at construction.
		/// </summary>
		public OutputFlavor OutputFlavor
		{
			get { return _environment.Engine.OutputInformation.OutputFlavor; }
		}

		/// <summary>
		/// Returns true if we have a RenderingContext. Otherwise false.
		/// </summary>
		private bool hasRenderingContext
		{
			get { return !_context.IsEmpty; }
		}

		/// <summary>
		/// Removes the entity outright instead of turning it into a space, so "a&amp;nbsp;b"
		/// becomes "ab"; null and empty input come back unchanged.
		/// </summary>
		public string ReplaceNbsp(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			return text.Replace("&nbsp;", string.Empty);
		}

		public string StripAllHtmlTags(string text)
		{
			return ProducerStringHelper.StripHtmlTags(text, new string[] { });
		}

		/// <summary>
		/// The tag list is split on spaces and semicolons, so "b;i span" yields b, i and span; a
		/// doubled separator adds an empty entry, and tags must not be null.
		/// </summary>
		public string StripHtmlTags(string text, string tags)
		{
			return ProducerStringHelper.StripHtmlTags(text, tags.Split(' ', ';'));
		}

		public string HtmlEncode(string text)
		{
			return PathHelper.HtmlEncode(text);
		}

		public string HtmlDecode(string text)
		{
			return PathHelper.HtmlDecode(text);
		}

		public string UrlEncode(string text, Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding flags)
		{
			// Both UrlEncode overloads use Encoding.Default, so the bytes follow the runtime's
			// default encoding rather than a fixed one.
			return ProducerPathHelper.UrlEncode(text, flags, Encoding.Default);
		}

		/// <summary>
		/// Added, because PathHelper.UrlEncoding cannot be accessed through COM as it is no
		/// visible to COM.
		/// </summary>
		public string UrlEncode2(string text, string flags)
		{
			// Enum.Parse with ignoreCase true accepts names in any casing and ORs comma-separated
			// names together; an unknown name throws ArgumentException.
			return ProducerPathHelper.UrlEncode(text,
				(Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding)Enum.Parse(typeof(Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding), flags, true), Encoding.Default);
		}

		public string UrlDecode(string text)
		{
			return PathHelper.UrlDecode(text);
		}

		public string RemoveInlineEditingPlaceholders(string text)
		{
			return PreviewManager.RemoveInlineEditingPlaceholders(text, false);
		}

		public string CombinePath(string one, string two)
		{
			return PathHelper.Combine(one, two);
		}

		public string CombinePathV(string one, string two)
		{
			return PathHelper.CombineVirtual(one, two);
		}

		/// <summary>
		/// Removes whole repeated occurrences of character from the start, not single characters:
		/// ("//a/", "/") gives "a/" and ("ababc", "ab") gives "c". Null or empty text or character
		/// returns text unchanged.
		/// </summary>
		public string LTrimEx(string text, string character)
		{
			string result = text;
			if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(character))
			{
				while (result.Length > 0 && result.StartsWith(character))
					result = result.Substring(character.Length);
			}
			return result;
		}

		public string RenderText(string text)
		{
			// The current plug-in is saved so it can be put back after the nested render.
			IRenderPlugIn previousPlugIn = _environment.PlugIn;
			RenderInterpreter plugin = new RenderInterpreter(_host, _environment.WebProject);
			// The finally block restores the saved plug-in even when dispatch throws, so the
			// caller's rendering continues with its own plug-in.
			_environment.PlugIn = plugin;
			try
			{
				// The RenderDispatcher constructor performs the rendering and writes the result
				// back into text through the ref parameter; with a rendering context it renders
				// within the current dispatcher and context, otherwise against the current page.
				if (hasRenderingContext)
					new RenderDispatcher(_host, _environment.Dispatcher, _context, ref text);
				else
					new RenderDispatcher(_host, _environment.Page, ref text);
			}
			finally
			{
				_environment.PlugIn = previousPlugIn;
			}
			_environment.PlugIn = previousPlugIn;
			// Inline-editing placeholders are stripped from the rendered result before it goes
			// back to the script.
			return PreviewManager.RemoveInlineEditingPlaceholders(text, true);
		}

		public string RenderPageItemByObjectID(string pageItemObjectID)
		{
			// A null or empty id gives null; an id with no matching page item renders page item 0
			// instead.
			if (string.IsNullOrEmpty(pageItemObjectID))
				return null;

			string extractedId = WebHelper.ExtractObjectIDString(pageItemObjectID, ObjectType.Article);
			WebPageItem pageItem = _environment.WebProject.PageItemManager.GetPageItemByObjectID(extractedId);

			return this.RenderPageItem(pageItem == null ? 0 : pageItem.ID);
		}

		#region IRenderInterpreterLibrary Members

		public string IntelligentGetAttributeValue(string name)
		{
			// Without a current page only the project-wide global attribute is read; with one, the
			// value is resolved through inheritance from that page.
			if (_environment.WebPage == null)
				return RenderAttributeMacros.GetGlobalAttribute (_environment.WebProject, name);
			return RenderAttributeMacros.GetInheritedAttribute(_environment.WebPage, name).Value;
		}

		public string RenderPageItem(int pageItemID)
		{
			// The grid template comes from this attribute, falling back to "Standard" when it is
			// unset or empty.
			string templateName = IntelligentGetAttributeValue("renderpageitem_dummy_areagrid_template_name");
			if (string.IsNullOrEmpty (templateName))
				templateName = "Standard";

			// Builds a one-row, one-column area grid holding only the given page item, so the item
			// renders through the normal grid path; e.g. item 42 with no attribute set yields
			// grid-template "Standard" and page-item-id "42".
			string articleInGridText = string.Format(
				@"<zp:grid type=""area"">
						<zp:param name=""area-name"" value=""__internal__RenderPageItem"" />
						<zp:param name=""orderposition"" value=""0"" />
						<zp:param name=""rows"" value=""1"" />
						<zp:param name=""cols"" value=""1"" />
						<zp:param name=""grid-template"" value=""{0}"" />
						<zp:param name=""page-item-id"" value=""{1}"" />
						<zp:param name=""valid-articlestyle"" value=""*"" />
					</zp:grid>", templateName, pageItemID);

			return RenderText(articleInGridText);
		}

		public void Log(string text)
		{
			// Also writes to Trace, unlike LogWarning and LogError.
			_environment.Log.Log(text);
			Trace.WriteLine (text);
		}

		public void LogWarning(string text)
		{
			_environment.Log.LogWarning(text);
		}

		public void LogError(string text)
		{
			_environment.Log.LogError(text);
		}

		public void StopProcessing()
		{
			// Ends the script by throwing CancelOperationException; nothing after the call runs.
			throw new Ralvenor.EnterpriseLibrary.Common.IO.CancelOperationException();
		}

		public string ExpandDollarMacros(string text)
		{
			return _environment.WebProject.CompletePaths(text);
		}

		public void ThrowException(string message)
		{
			throw new ApplicationException(message);
		}

		public void ThrowNotifyException(string message)
		{
			RenderScriptNotifyException.ThrowNew(message);
		}

		public void Sleep(int milliseconds)
		{
			// Blocks the calling thread for the given time.
			System.Threading.Thread.Sleep(milliseconds);
		}

		/// <summary>
		/// Throws CancelOperationException if operation has to be stopped.
		/// </summary>
		public void CheckAsyncStopProcessing()
		{
			IGuiServices guiServices = GuiAbstractor.Current.Services;
			// With no GUI services available the check does nothing; otherwise the services decide
			// whether to throw.
			if (guiServices == null)
				return;
			guiServices.CheckAsyncStopProcessing();
		}

		#endregion

		#region IScriptObject Member

		public string NameForScript
		{
			// Scripts reach this object under the name "Library"; the alternative name returns the
			// same value.
			get { return "Library"; }
		}

		public string AlternativeNameForScript
		{
			get { return this.NameForScript; }
		}

		public object VersioningVersion
		{
			// Returns a new object on every read.
			get { return new object(); }
		}

		#endregion
	}
}
