using System;
using System.Linq;
using System.Text;
using System.Threading;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering
{
	/// <summary>
	/// Represents the script object for Library.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class RenderLibraryScriptObject : IScriptObject
	{
		private readonly RenderingContext _context;

		private readonly IRenderEnvironment _environment;

		private readonly IRuntimeBusinessLogicHost _host;

		private readonly NorvoFen.RuntimeBusinessLogic.Rendering.Contexts.IRenderingInputOutputContexts _inputOutputContexts;

		#region Constructor
		
		/// <summary>
		/// Initializes a new instance of the RenderLibraryScriptObject class.
		/// </summary>
		public RenderLibraryScriptObject(IRuntimeBusinessLogicHost host, IRenderEnvironment environment, RenderingContext context, NorvoFen.RuntimeBusinessLogic.Rendering.Contexts.IRenderingInputOutputContexts inputOutputContexts)
		{
			_host = host;
			_environment = environment;
			_inputOutputContexts = inputOutputContexts;
			_context = context;
		}

		#endregion Constructor

		#region Script Properties

		/// <summary>
		/// Gets the output flavor (i. e. the kind of rendering, for example preview, batch rendering, indexation).
		/// </summary>
		/// <remarks>
		/// <c>lib_OutputFlavor</c>
		/// </remarks>
		public OutputFlavor OutputFlavor
		{
			// Read on every access, so a script sees the flavor of the engine currently behind
			// this environment rather than a copied value.
			get { return _environment.Engine.StoreInformation.OutputFlavor; }
		}

		#endregion Script Properties

		#region IScriptObject Members

		/// <summary>
		/// Gets the name the user may access the script object 
		/// (an alphanumeric name with alphabetical prefix, no blanks).
		/// </summary>
		public string NameForScript
		{
			get { return "Library"; }
		}

		/// <summary>
		/// Gets an alternative name for the Script. For example for the typed name 
		/// inside templates.
		/// </summary>
		public string AlternativeNameForScript
		{
			get { return NameForScript;  }
		}

		/// <summary>
		/// Gets the versioning version.
		/// </summary>
		/// <remarks>
		/// Everytime this object changes, its version should be changed. This ensures
		/// correct order when being treated in a sorted list.
		/// </remarks>
		public object VersioningVersion
		{
			// The same comparable value on every call, so reads of this property are equal.
			get { return 1; }
		}
		#endregion IScriptObject Members

		#region script methods

		/// <summary>
		/// Replaces &amp;nbsp; entities by an empty string. 
		/// </summary>
		/// <remarks>
		/// <c>lib_ReplaceNbsp(text)</c>
		/// </remarks>
		public string ReplaceNbsp(string text)
		{
			// Null and empty input come back unchanged; only the literal lowercase entity is
			// removed, not replaced by a space.
			if(!String.IsNullOrEmpty(text))
				return text.Replace("&nbsp;", String.Empty);
			return text;
		}

		/// <summary>
		/// Removes all HTML tags from the given text.
		/// </summary>
		/// <remarks>
		/// <c>lib_StripAllHtmlTags(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text with the HTML tags.
		/// </param>
		/// <returns>
		/// The HTML text without HTML tags.
		/// </returns>
		public string StripAllHtmlTags(string text)
		{
			return ProducerStringHelper.StripHtmlTags(text);
		}

		/// <summary>
		/// Removes the given HTML tags from the given text.
		/// </summary>
		/// <remarks>
		/// <c>lib_StripHtmlTags(text, tags)</c>
		/// </remarks>
		/// <param name="text">
		/// The text with the HTML tags.
		/// </param>
		/// <param name="tags">
		/// The HTML tags to remove, separated by spaces.
		/// </param>
		/// <returns>
		/// The HTML text without these HTML tags.
		/// </returns>
		public string StripHtmlTags(string text, string tags)
		{
			// Tag names may be separated by spaces or semicolons; doubled separators produce empty
			// entries in the list, and a null tags argument throws before stripping.
			return ProducerStringHelper.StripHtmlTags(text, tags.Split(' ', ';'));
		}

		/// <summary>
		/// Disables any HTML functionality, so the given text will not be understood as HTML.
		/// </summary>
		/// <remarks>
		/// <c>lib_HtmlEncode(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to process.
		/// </param>
		/// <returns>
		/// The processed text.
		/// </returns>
		public string HtmlEncode(string text)
		{
			return PathHelper.HtmlEncode(text);
		}


		/// <summary>
		/// Gets the HTML functionality which is currently contained in the given text.
		/// </summary>
		/// <remarks>
		/// <c>lib_HtmlDecode(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to process.
		/// </param>
		/// <returns>
		/// The processed text.
		/// </returns>
		public string HtmlDecode(string text)
		{
			return PathHelper.HtmlDecode(text);
		}

		/// <summary>
		/// Creates a URL-encoded string.
		/// </summary>
		/// <remarks>
		/// <c>lib_UrlEncode(text,flags)</c><br />
		/// possible values for 'flags' are: 'PathSep' and 'QueryString'.
		/// </remarks>
		/// <param name="text">
		/// Text to encode.
		/// </param>
		/// <param name="flags">
		/// Flags to control encoding.
		/// </param>
		/// <returns>
		/// The processed text.
		/// </returns>
		public string UrlEncode(string text, PathHelper.UrlEncoding flags)
		{
			// Encodes with the system's default ANSI code page, not UTF-8, so non-ASCII characters
			// depend on the machine's regional settings.
			return ProducerPathHelper.UrlEncode(text, flags, Encoding.Default);
		}

		/// <summary>
		/// Creates a URL-encoded string.
		/// </summary>
		/// <remarks>
		/// <c>lib_UrlEncode2(text,flags)</c>
		/// 
		/// possible values for 'flags' are: 'PathSep' and 'QueryString'.
		/// </remarks>
		/// <param name="text">
		/// Text to encode.
		/// </param>
		/// <param name="flags">
		/// Flags to control encoding.
		/// </param>
		/// <returns>
		/// The encountered url.
		/// </returns>
		public string UrlEncode2(string text, string flags)
		{
			// Flag names are matched case-insensitively; an unknown name makes Enum.Parse throw
			// instead of falling back to no flags.
			return ProducerPathHelper.UrlEncode(text, (PathHelper.UrlEncoding) Enum.Parse(typeof(PathHelper.UrlEncoding), flags, true), Encoding.Default);
		}

		/// <summary>
		/// Creates a URL-decoded string.
		/// </summary>
		/// <remarks>
		/// <c>lib_UrlDecode(text)</c>
		/// </remarks>
		/// <param name="text">
		/// Text to decode.
		/// </param>
		/// <returns>
		/// The processed text.
		/// </returns>
		public string UrlDecode(string text)
		{
			return PathHelper.UrlDecode(text);
		}

		/// <summary>
		/// Removes all inline editing placeholders from the given text.
		/// </summary>
		/// <remarks>
		/// <c>lib_RemoveInlineEditingPlaceholders(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to process.
		/// </param>
		/// <returns>
		/// The processed text.
		/// </returns>
		public string RemoveInlineEditingPlaceholders(string text)
		{
			// Passes false for the second option on every call; script callers have no way to
			// choose it.
			return PreviewManager.RemoveInlineEditingPlaceholders(text, false);
		}

		/// <summary>
		/// Combines the given directory with the given file name.
		/// </summary>
		/// <remarks>
		/// <c>lib_CombinePath(path,file)</c>
		/// </remarks>
		/// <param name="one">
		/// The first part of the path to create.
		/// </param>
		/// <param name="two">
		/// The second part (file name or sub directories).
		/// </param>
		/// <returns>
		/// The combined path.
		/// </returns>
		public string CombinePath(string one, string two)
		{
			return ZlpPathHelper.Combine(one, two);
		}
		/// <summary>
		/// Combines the given directory with the given file name.
		/// </summary>
		/// <remarks>
		/// <c>lib_CombinePathV(path,file)</c>
		/// </remarks>
		/// <param name="one">
		/// The first part of the path to create.
		/// </param>
		/// <param name="two">
		/// The second part (file name or sub directories).
		/// </param>
		/// <returns>
		/// The combined path.
		/// </returns>
		public string CombinePathV(string one, string two)
		{
			return ZlpPathHelper.CombineVirtual(one, two);
		}

		/// <summary>
		/// Trims the specified character from the end of the given text.
		/// </summary>
		/// <remarks>
		/// <c>lib_LTrimEx(text, character)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to process.
		/// </param>
		/// <param name="character">
		/// The character to trim.
		/// </param>
		/// <returns>
		/// The processed text.
		/// </returns>
		public string LTrimEx(string text, string character)
		{
			string result = text;
			// The loop strips repeated suffixes, not single characters: "a--" with "-" gives "a",
			// and "xabab" with "ab" gives "x". It trims at the end despite the L in the name; an
			// empty character would never shorten the text, hence the guard.
			if (!String.IsNullOrEmpty(result) && !String.IsNullOrEmpty(character))
				for (; result.Length > 0 && result.EndsWith(character); result = result.Substring(0, result.Length - character.Length))
				{
				}

			return result;
		}

		/// <summary>
		/// Renders the given text.
		/// </summary>
		/// <remarks>
		/// <c>lib_RenderText(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to render.
		/// </param>
		/// <returns>
		/// The rendered text.
		/// </returns>
		public string RenderText(string text)
		{
			// Whitespace-only text is returned as is, without creating a controller or running the
			// renderer.
			if (!String.IsNullOrWhiteSpace(text))
			{
				// render text
				var controller = new RenderScriptObjectController(_host, _environment, _context, _inputOutputContexts);
				// A new controller per call, built from this object's host, environment, context
				// and I/O contexts.
				return controller.RenderText(text, false);
			}

			return text;
		}

		/// <summary>
		/// Renders the page item with the given ID.
		/// </summary>
		/// <remarks>
		/// <c>lib_RenderPageItemByObjectID(id)</c>
		/// </remarks>
		/// <param name="pageItemObjectID">
		/// The page item object ID.
		/// </param>
		/// <returns>
		/// The rendered text.
		/// </returns>
		public string RenderPageItemByObjectID(string pageItemObjectID)
		{
			// Null or empty ID returns null, while an ID that matches no page item still renders
			// with ID 0.
			if(string.IsNullOrEmpty(pageItemObjectID))
				return null;

			// The ID is normalised as an article object ID before lookup, so both raw and prefixed
			// forms reach the same item.
			string stringId = WebHelper.ExtractObjectIDString(pageItemObjectID, ObjectType.Article);
			WebPageItem pageItem = _environment.WebProject.PageItemManager.GetPageItemByObjectID(stringId);

			return RenderPageItem(pageItem == null ? 0 : pageItem.ID);
		}
		/// <summary>
		/// Tries to retrieve the attribute with the attribute name. 
		/// Tries all known ways where to find it. 
		/// </summary>
		public string IntelligentGetAttributeValue(string name)
		{
			// With a page, the attribute may be inherited along the page chain; without one only
			// the project-wide attribute is consulted.
			if(_environment.WebPage != null)
			{
				return RenderAttributeMacros.GetInheritedAttribute(_environment.WebPage, name).Value;
			}
			else
			{
				return RenderAttributeMacros.GetGlobalAttribute(_environment.WebProject, name);
			}
		}
		/// <summary>
		/// Renders the page item with the given ID.
		/// </summary>
		/// <remarks>
		/// <c>lib_RenderPageItem(id)</c>
		/// </remarks>
		/// <param name="pageItemID">
		/// The page's ID.
		/// </param>
		/// <returns>
		/// The rendered text.
		/// </returns>
		public string RenderPageItem(int pageItemID)
		{
			// A project or page can override the grid template used for single page-item rendering
			// through this attribute.
			string templateName = IntelligentGetAttributeValue("renderpageitem_dummy_areagrid_template_name");

			if(String.IsNullOrEmpty(templateName))
				templateName = "Standard";

			// Builds a one-cell area grid around exactly one page item and renders it as ordinary
			// template text. The "*" article style accepts any style, so the item is not filtered
			// out.
			string strGrid = string.Format("<zp:grid type=\"area\">\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"subtype\" value=\"pageitems\" />\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"area-name\" value=\"__internal__RenderPageItem\" />\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"orderposition\" value=\"0\" />\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"rows\" value=\"1\" />\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"grid-template\" value=\"{0}\" />\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"page-item-id\" value=\"{1}\" />\r\n" +
				"\t\t\t\t\t\t<zp:param name=\"valid-articlestyle\" value=\"*\" />\r\n" +
				"\t\t\t\t\t</zp:grid>", templateName, pageItemID);

			// Goes through RenderText, so a blank grid string would skip rendering, though this
			// one is never blank.
			return this.RenderText(strGrid);
		}


		/// <summary>
		/// Logs the given text.
		/// </summary>
		/// <remarks>
		/// <c>lib_Log(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to log.
		/// </param>
		public void Log(string text)
		{
			((ILogTargetSimple)_environment.Log).Log(text);
			// Only plain log messages are echoed to trace output; warnings and errors go to the
			// environment log alone.
			System.Diagnostics.Trace.WriteLine(text);
		}

		/// <summary>
		/// Logs the given text as a warning.
		/// </summary>
		/// <remarks>
		/// <c>lib_LogWarning(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to log.
		/// </param>
		public void LogWarning(string text)
		{
			((ILogTargetSimple)_environment.Log).LogWarning(text);
		}

		/// <summary>
		/// Logs the given text as an error.
		/// </summary>
		/// <remarks>
		/// <c>lib_LogError(text)</c>
		/// </remarks>
		/// <param name="text">
		/// The text to log.
		/// </param>
		public void LogError(string text)
		{
			((ILogTargetSimple)_environment.Log).LogError(text);
		}

		/// <summary>
		/// Can be used to stop the currently active rendering process.
		/// </summary>
		/// <remarks>
		/// <c>lib_StopProcessing()</c>
		/// </remarks>
		public void StopProcessing()
		{
			// Rendering code treats OperationCanceledException as a cancellation request, so this
			// leaves the script at once without an error message.
			throw new OperationCanceledException();
		}

		/// <summary>
		/// Replaces all occurrences of tokens starting with $ in the given content.
		/// </summary>
		/// <remarks>
		/// <c>lib_ExpandDollarMacros(filePath)</c>
		/// </remarks>
		/// <param name="text">
		/// Relative project file path.
		/// </param>
		/// <returns>
		/// The completed paths.
		/// </returns>
		public string ExpandDollarMacros(string text)
		{
			// Returns the text with its $-tokens expanded against the web project's paths.
			return _environment.WebProject.CompletePaths(text);
		}

		/// <summary>
		/// Writes the text file utf8.
		/// </summary>
		/// <remarks>
		/// <c>lib_WriteTextFileUtf8(filePath, content, useBom)</c>
		/// </remarks>
		public void WriteTextFileUtf8(string filePath, string content, bool useBom)
		{
			// An empty path is reported as null too, through ArgumentNullException.
			if(String.IsNullOrEmpty(filePath))
				throw new ArgumentNullException("filePath");

			// in the project, the filePath is relative. Using project's methods, 
			filePath = _environment.WebProject.CompletePaths(filePath);

			// this saves as binary file...
			UnicodeString.WriteTextFile(new ZlpFileInfo(filePath), content ?? string.Empty, Encoding.UTF8, useBom, UnicodeString.HtmlCharSetChange.Leave);
		}

		/// <summary>
		/// Stops processing with an error.
		/// </summary>
		/// <remarks>
		/// <c>lib_ThrowException(message)</c>
		/// </remarks>
		public void ThrowException(string message)
		{
			// Unlike ThrowNotifyException, this message carries no wrapper markers, so it is not
			// shown to the user as a notification.
			throw new ApplicationException(message);
		}

		/// <summary>
		/// Notifies the user with the given message and then stops processing.
		/// </summary>
		/// <remarks>
		/// <c>lib_ThrowNotifyException(message)</c>
		/// </remarks>
		public void ThrowNotifyException(string message)
		{
			// The message is wrapped in marker tokens so it can still be recognised after passing
			// through exception wrappers.
			RenderScriptNotifyException.ThrowNew(message);
		}

		/// <summary>
		/// Puts the current thread to sleep for the given time. Should be used with care (app won't react!).
		/// </summary>
		/// <remarks>
		/// <c>lib_Sleep(milliseconds)</c>
		/// </remarks>
		/// <param name="milliseconds">The time to sleep in milliseconds.</param>
		public void Sleep(int milliseconds)
		{
			// Blocks the calling thread; when rendering runs on the UI thread the application
			// stops responding for this long.
			Thread.Sleep(milliseconds);
		}

		/// <summary>
		/// Raises an OperationCanceledException if the user demanded cancelling 
		/// the asynchronous process in the user interface.
		/// </summary>
		/// <remarks>
		/// <c>lib_CheckAsyncStopProcessing()</c>
		/// </remarks>
		public void CheckAsyncStopProcessing()
		{
			// When no GUI services exist, as in non-interactive runs, the check does nothing and
			// processing goes on.
			IGuiServices gui = GuiAbstractor.Current.Services;
			if (gui != null)
				gui.CheckAsyncStopProcessing();
		}

		#endregion script methods
	}
}
