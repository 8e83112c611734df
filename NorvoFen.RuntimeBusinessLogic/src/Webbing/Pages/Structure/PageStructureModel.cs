/*
 * Describes one page structure: its name, optional preview image and JSON source paths, settings,
 * and optional content and style sections.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;
#region Using directives
using System.Diagnostics.CodeAnalysis;
#endregion

[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class PageStructureModel
{
	public string Name {
		get; set;
	}

	public string? PreviewImageFilePath
	{
		get;
		set;
	}

	public string? ReadFromJsonFilePath
	{
		get;
		set;
	}

	public PageStructureSettingsModel Settings
	{
		get;
		set;
	}

	public PageStructureContentModel? Content
	{
		get;
		set;
	}

	public PageStructureStyleModel? Style
	{
		get;
		set;
	}
}
