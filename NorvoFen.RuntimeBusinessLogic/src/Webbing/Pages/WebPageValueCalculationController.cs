/*
 * Computes address and display values for the page held in a WebPageValueCalculationInformation:
 * parent folder hierarchy, file name, relative URL, object ID and name or title. Each public
 * instance calculation first calls Sanitize. Sanitize changes the page itself by cleaning its name
 * and filling in a missing object ID or file name, so the calculated values come from the updated
 * page. The page manager of the project passed to the constructor does the actual name, ID and
 * path generation.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
#region Using directives

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

#endregion

public class WebPageValueCalculationController
{
	/// <summary>
	/// Allowed tag list passed to the HTML stripping in SanitizePageName: basic emphasis tags plus
	/// a few SVG elements.
	/// </summary>
	private static readonly string[] AllowedPageNameHtmlTags = new[] { "b", "i", "em", "strong", "svg", "path", "g", "defs", "use" };
	private readonly WebProject _webProject;

	public WebPageValueCalculationController(WebProject project)
	{
		this._webProject = project;
	}

	/// <summary>
	/// Walks up the parent chain, stopping at the first empty parent or non-page such as a project
	/// folder. Each folder name becomes a lower-case segment, and empty segments are skipped.
	/// Example: if the nearest parent yields shoes and its parent yields products, the result is
	/// /products/shoes.
	/// </summary>
	public string CalculateParentFolderHierarchy(WebPageValueCalculationInformation info)
	{
		this.Sanitize(info);
		var segments = new List<string>();
		var parent = info.ElementToEdit.ParentPage;
		while (!parent.IsNullOrEmpty() && parent.IsPage)
		{
			var segment = ProducerStringHelper.MakeValidObjectID(parent.FolderName, "-").ToLowerInvariant();
			if (!string.IsNullOrEmpty(segment))
			{
				segments.Add(segment);
			}
			parent = parent.ParentPage;
		}
		// Segments were collected nearest-first, so reversing puts the top-most folder first.
		segments.Reverse();
		var result = string.Join("/", segments);
		// An empty result stays empty instead of becoming a bare slash.
		if (!string.IsNullOrEmpty(result)
			&& !result.StartsWith("/"))
		{
			result = "/" + result;
		}
		return result;
	}

	/// <summary>
	/// Delegates to the page manager with the page's name, ID, folder name and root folder name, so
	/// the file name is generated from these values and not taken from the stored FileName.
	/// </summary>
	public string CalculateFileName(WebPageValueCalculationInformation info)
	{
		this.Sanitize(info);
		return this._webProject.PageManager.GeneratePageFileName(
			info.ElementToEdit.Name,
			info.ElementToEdit.ID,
			info.ElementToEdit.FolderName,
			info.ElementToEdit.RootFolderName);
	}

	/// <summary>
	/// Sanitize fills FileName only in the Object context, so calculateFileName covers other
	/// contexts before the output name is combined with the virtual folder path.
	/// </summary>
	public string CalculateRelativeUrl(WebPageValueCalculationInformation info)
	{
		this.Sanitize(info);
		var fileName = this.calculateFileName(info);
		return ZspPathHelper.CombineVirtual(this.calculateVirtualFolderPath(info), fileName);
	}

	/// <summary>
	/// Returns the ObjectID as left by Sanitize, which generates one when it was blank after
	/// trimming.
	/// </summary>
	public string CalculateObjectID(WebPageValueCalculationInformation info)
	{
		this.Sanitize(info);
		return info.ElementToEdit.ObjectID;
	}

	/// <summary>
	/// A non-empty Title wins; otherwise the sanitized Name is returned, which may itself be empty.
	/// </summary>
	public string CalculateNameOrTitle(WebPageValueCalculationInformation info)
	{
		this.Sanitize(info);
		if (!string.IsNullOrEmpty(info.ElementToEdit.Title))
		{
			return info.ElementToEdit.Title;
		}
		return info.ElementToEdit.Name;
	}

	/// <summary>
	/// Mutates the page in place, so callers see the cleaned name and any generated object ID or
	/// file name afterwards. The name is sanitized first because it feeds object ID generation.
	/// </summary>
	internal void Sanitize(WebPageValueCalculationInformation info)
	{
		info.ElementToEdit.Name = SanitizePageName(info.ElementToEdit.Name);
		info.ElementToEdit.ObjectID = ProducerStringHelper.Trim(info.ElementToEdit.ObjectID);

		if (string.IsNullOrEmpty(info.ElementToEdit.ObjectID))
		{
			info.ElementToEdit.ObjectID = this._webProject.PageManager.GeneratePageObjectID(
				info.ElementToEdit.Name, 
				info.ElementToEdit.ID);
		}

		// A missing file name is generated here only in the Object context.
		if (string.IsNullOrEmpty(info.ElementToEdit.FileName)
			&& info.CalculationContext == WebPageValueCalculationContext.Object)
		{
			info.ElementToEdit.FileName = this._webProject.PageManager.GeneratePageFileName(info.ElementToEdit);
		}

		// When another page shares this page's path, the file name is regenerated even if already
		// set. In the Object context with a blank name, generation can therefore happen twice.
		if (this._webProject.PageManager.HasOtherPagesWithSamePath(info.ElementToEdit))
		{
			info.ElementToEdit.FileName = this._webProject.PageManager.GeneratePageFileName(info.ElementToEdit);
		}
	}

	/// <summary>
	/// Ensures FileName is set before asking the page manager for the undecorated output file name
	/// under the project's layout.
	/// </summary>
	private string calculateFileName(WebPageValueCalculationInformation info)
	{
		var layout = this._webProject.GetLayout(false);
		if (string.IsNullOrEmpty(info.ElementToEdit.FileName))
		{
			info.ElementToEdit.FileName = this._webProject.PageManager.GeneratePageFileName(info.ElementToEdit);
		}
		return WebPageManager.GetUndecoratedPageOutputFileName(info.ElementToEdit, layout);
	}

	private string calculateVirtualFolderPath(WebPageValueCalculationInformation info)
	{
		return this._webProject.PageManager.GetVirtualPageFolderPath(
			info.ElementToEdit.ProjectFolder,
			info.ElementToEdit.RootFolderName,
			info.ElementToEdit.FolderName);
	}

	/// <summary>
	/// Same computation as calculateVirtualFolderPath. Neither runs Sanitize, so both use the
	/// page's folder values as they stand.
	/// </summary>
	internal string CalculateVirtualFolderPath(WebPageValueCalculationInformation info)
	{
		return this._webProject.PageManager.GetVirtualPageFolderPath(
			info.ElementToEdit.ProjectFolder,
			info.ElementToEdit.RootFolderName,
			info.ElementToEdit.FolderName);
	}

	/// <summary>
	/// Cleans a page name that may carry limited HTML. A value that is blank after trimming is
	/// returned at once without the later steps.
	/// </summary>
	public static string? SanitizePageName(string? value) {
		value = ProducerStringHelper.Trim(value);
		if (string.IsNullOrEmpty(value)) {
			return value;
		}

		// Removes script and style elements together with their contents, case-insensitively and
		// across lines, before tag stripping runs. The backreference requires a matching closing
		// tag, e.g. Hi<script>x()</script>! becomes Hi!.
		var sanitized = Regex.Replace(
			value,
			"<\\s*(script|style)\\b[^>]*>.*?<\\s*/\\s*\\1\\s*>",
			string.Empty,
			RegexOptions.IgnoreCase | RegexOptions.Singleline);

		// Tags outside the allowed list are handled by the stripper; a null result becomes an
		// empty string so the following regexes get a value.
		sanitized = ProducerStringHelper.StripHtmlTagsIntelliNew(sanitized, AllowedPageNameHtmlTags) ?? string.Empty;

		// Drops event-handler (on...) and style attributes from remaining tags together with the
		// preceding space or slash, e.g. <b onclick="x()"> becomes <b>.
		sanitized = Regex.Replace(
			sanitized,
			"[\\s/](?:on[a-z0-9_-]+|style)\\s*=\\s*(?:\"[^\"]*\"|'[^']*'|[^\\s>]+)",
			string.Empty,
			RegexOptions.IgnoreCase);

		// Drops href, src and xlink:href attributes whose quoted or unquoted value starts with
		// javascript:, e.g. <use xlink:href="javascript:x"> becomes <use>.
		sanitized = Regex.Replace(
			sanitized,
			"\\s(?:href|src|xlink:href)\\s*=\\s*(?:\"\\s*javascript:[^\"]*\"|'\\s*javascript:[^']*'|javascript:[^\\s>]+)",
			string.Empty,
			RegexOptions.IgnoreCase);

		// Line endings are normalized to the environment's newline as the last step.
		return sanitized.ReplaceLineEndings();
	}
}
}
