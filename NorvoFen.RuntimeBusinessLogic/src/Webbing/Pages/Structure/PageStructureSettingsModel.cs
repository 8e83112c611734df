/*
 * Descriptive settings of a page structure: a Version plus UI name, description, category and main
 * category strings, all freely settable.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;
#region Using directives
using System;
using System.Diagnostics.CodeAnalysis;
#endregion


[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class PageStructureSettingsModel
{

	public Version Version {
		get;
		set;
	}

	public string UiName
	{
		get;
		set;
	}

	public string Description
	{
		get;
		set;
	}

	public string Category
	{
		get;
		set;
	}

	public string MainCategory
	{
		get;
		set;
	}

}
