/*
 * Gives scripts a library of text, HTML, URL and path helpers. It also lets them render markup or
 * a single page item, read attributes, log, write UTF-8 files, and stop or pause processing. Every
 * call works through the host, render environment and contexts passed to the constructor.
 * Rendering builds a new RenderScriptObjectController each time, and RenderPageItem feeds
 * generated area-grid markup through RenderText.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class RenderLibraryScriptObject : IScriptObject
	{
		private readonly RenderingContext _context;
		private readonly IRenderEnvironment _environment;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;

		public RenderLibraryScriptObject(IRuntimeBusinessLogicHost host,
			IRenderEnvironment environment, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
		{
			_host = host;
			_environment = environment;
			_inputOutputContexts = inputOutputContexts;
			_context = context;
		}

		/// <summary>
		/// Read from the engine's store information on every access rather than kept.
		/// </summary>
		public OutputFlavor OutputFlavor
		{
			get { return _environment.Engine.StoreInformation.OutputFlavor; }
		}

		public string NameForScript
		{
			get { return "Library"; }
		}

		public string AlternativeNameForScript
		{
			get { return NameForScript; }
		}

		public object VersioningVersion
		{
			get { return 1; }
		}

		/// <summary>
		/// Deletes every &amp;nbsp; entity, so a&amp;nbsp;b becomes ab; null or empty text comes
		/// back unchanged.
		/// </summary>
		public string ReplaceNbsp(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				return text.Replace("&nbsp;", string.Empty);
			}

			return text;
		}

		public string StripAllHtmlTags(string text)
		{
			return ProducerStringHelper.StripHtmlTags(text, new string[0]);
		}

		/// <summary>
		/// Tag names may be separated by spaces or semicolons, e.g. "b;i p" yields b, i and p.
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

		public string UrlEncode(string text, PathHelper.UrlEncoding flags)
		{
			return ProducerPathHelper.UrlEncode(text, flags, Encoding.Default);
		}

		/// <summary>
		/// Takes the flags as enum names parsed case-insensitively; Enum.Parse also combines
		/// comma-separated names and throws on an unknown one.
		/// </summary>
		public string UrlEncode2(string text, string flags)
		{
			return ProducerPathHelper.UrlEncode(text, (PathHelper.UrlEncoding) Enum.Parse(typeof (PathHelper.UrlEncoding), flags, true),
			                                    Encoding.Default);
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
			return ZlpPathHelper.Combine(one, two);
		}

		public string CombinePathV(string one, string two)
		{
			return ZlpPathHelper.CombineVirtual(one, two);
		}

		/// <summary>
		/// Strips repeated copies of character from the end of text, e.g. "path//" with "/" gives
		/// "path"; if either argument is null or empty, text is returned unchanged.
		/// </summary>
		public string LTrimEx(string text, string character)
		{
			string ret = text;

			if (!string.IsNullOrEmpty(ret) && !string.IsNullOrEmpty(character))
			{
				while (ret.Length > 0 && ret.EndsWith(character))
				{
					ret = ret.Substring(0, ret.Length - character.Length);
				}
			}

			return ret;
		}

		/// <summary>
		/// Null, empty or whitespace-only text is returned as is; other text is rendered by a new
		/// controller over this object's environment and contexts.
		/// </summary>
		public string RenderText(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return text;

			RenderScriptObjectController controller =
				new RenderScriptObjectController(_host, _environment, _context, _inputOutputContexts);
			return controller.RenderText(text, false);
		}

		/// <summary>
		/// The argument is read as an article object ID and looked up in the project; an unknown ID
		/// is rendered as page item 0, and null or empty input returns null.
		/// </summary>
		public string RenderPageItemByObjectID(string pageItemObjectID)
		{
			if (string.IsNullOrEmpty(pageItemObjectID)) return null;

			var objectID = WebHelper.ExtractObjectIDString(pageItemObjectID, ObjectType.Article);
			var item = _environment.WebProject.PageItemManager.GetPageItemByObjectID(objectID);
			return RenderPageItem(item == null ? 0 : item.ID);
		}

		/// <summary>
		/// With a current page the attribute is resolved by inheritance from that page; without
		/// one, the project's global attribute is used.
		/// </summary>
		public string IntelligentGetAttributeValue(string name)
		{
			if (_environment.WebPage != null)
			{
				return RenderAttributeMacros.GetInheritedAttribute(_environment.WebPage,
				                                                         name).Value;
			}

			return RenderAttributeMacros.GetGlobalAttribute(_environment.WebProject,
			                                                      name);
		}

		/// <summary>
		/// Wraps the item in a one-row, one-column area grid and renders that markup; the grid
		/// template comes from the renderpageitem_dummy_areagrid_template_name attribute and falls
		/// back to Standard when that is empty.
		/// </summary>
		public string RenderPageItem(int pageItemID)
		{
			string gridTemplateName =
				IntelligentGetAttributeValue("renderpageitem_dummy_areagrid_template_name");

			if (string.IsNullOrEmpty(gridTemplateName))
			{
				gridTemplateName = "Standard";
			}

			string text =
				string.Format(@"<zp:grid type=""area"">
						<zp:param name=""subtype"" value=""pageitems"" />
						<zp:param name=""area-name"" value=""__internal__RenderPageItem"" />
						<zp:param name=""orderposition"" value=""0"" />
						<zp:param name=""rows"" value=""1"" />
						<zp:param name=""cols"" value=""1"" />
						<zp:param name=""grid-template"" value=""{0}"" />
						<zp:param name=""page-item-id"" value=""{1}"" />
						<zp:param name=""valid-articlestyle"" value=""*"" />
					</zp:grid>", gridTemplateName, pageItemID);

			return RenderText(text);
		}

		/// <summary>
		/// Unlike LogWarning and LogError, this also writes the text to Trace.
		/// </summary>
		public void Log(string text)
		{
			_environment.Log.Log(text);
			Trace.WriteLine(text);
		}

		public void LogWarning(string text)
		{
			_environment.Log.LogWarning(text);
		}

		public void LogError(string text)
		{
			_environment.Log.LogError(text);
		}

		/// <summary>
		/// Ends the current script by throwing OperationCanceledException to its caller.
		/// </summary>
		public void StopProcessing()
		{
			throw new OperationCanceledException();
		}

		public string ExpandDollarMacros(string text)
		{
			return _environment.WebProject.CompletePaths(text);
		}

		/// <summary>
		/// The path is expanded with the project's dollar macros first; an empty path throws, and
		/// null content is written as an empty file.
		/// </summary>
		public void WriteTextFileUtf8(string filePath, string content, bool useBom)
		{
			if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException("filePath");

			UnicodeString.WriteTextFile(new ZlpFileInfo(_environment.WebProject.CompletePaths(filePath)), content ?? string.Empty,
			                            Encoding.UTF8, useBom, UnicodeString.HtmlCharSetChange.Leave);
		}

		public void ThrowException(string message)
		{
			throw new ApplicationException(message);
		}

		/// <summary>
		/// Raises a RenderScriptNotifyException through its ThrowNew helper instead of the plain
		/// ApplicationException used by ThrowException.
		/// </summary>
		public void ThrowNotifyException(string message)
		{
			RenderScriptNotifyException.ThrowNew(message);
		}

		public void Sleep(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		/// <summary>
		/// Does nothing when no GUI services are available; otherwise the services check for a stop
		/// request.
		/// </summary>
		public void CheckAsyncStopProcessing()
		{
			IGuiServices services = GuiAbstractor.Current.Services;

			if (services != null) services.CheckAsyncStopProcessing();
		}
	}
}
