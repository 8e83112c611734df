/*
 * Turns a navigation grid definition from the .zptpl file into a server-side template script made
 * of <$ ... $> blocks. createHtml looks up the grid template and the inactive, active and open
 * item templates named in the definition's parameters. Each item template is first turned by
 * checkConvert into its own partial file, written by a child NavigationConverter. The generated
 * loop then calls those partials for each child page. NavigationGridSyntaxConverter rewrites #data
 * placeholders into expressions on the loop variable p.
 */
using System;
using System.IO;
using System.Text;

using NorvoFen.ToolsConverterRuntime.Tools;

using ZetaShortPaths;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Navigation
{
	// **********************************************************************
	internal class NavigationGridConverter
	{
	// *** Fields **********************************************************
	private readonly NavigationConverterContext _context;

	// *** Constructoren ***************************************************
	public NavigationGridConverter(NavigationConverterContext context)
	{
		this._context = context;
	}

	// *** Methoden ********************************************************
	public string ConvertToString(GridTemplateInHtmlDefinition gridTemplateInHtmlDefinition)
	{
		return createHtml(gridTemplateInHtmlDefinition);
	}

	private string createHtml(GridTemplateInHtmlDefinition gridTemplateInHtmlDefinition)
	{
		var gridTemplateName = gridTemplateInHtmlDefinition.Parameters["grid-template"];
		var gridTemplate = _context.ZptplFile.GetGridTemplate(gridTemplateName, "Navigation");

		var menuLevel = gridTemplateInHtmlDefinition.Parameters["menu-level"] ?? string.Empty;
		// "*" becomes -1, meaning any level: no level check and no level argument for the
		// partials. Any other value is parsed with _context.Level + 1 as the default, so context
		// level 1 with no menu-level parameter gives 2.
		var menuLevelAsInt = (menuLevel == "*" ? -1 : NorvoFen.ToolsConverterRuntime.Tools.ConvertHelper.ToInt32(menuLevel, _context.Level + 1));

		var itemTemplateInactiveName = gridTemplateInHtmlDefinition.Parameters["item-template-inactive"];
		var itemTemplateActiveName = gridTemplateInHtmlDefinition.Parameters["item-template-active"];
		var itemTemplateOpenName = gridTemplateInHtmlDefinition.Parameters["item-template-open"];

		var itemTemplateInactive = _context.ZptplFile.GetItemTemplate(itemTemplateInactiveName, "Navigation");
		var itemTemplateActive = _context.ZptplFile.GetItemTemplate(itemTemplateActiveName, "Navigation");
		var itemTemplateOpen = _context.ZptplFile.GetItemTemplate(itemTemplateOpenName, "Navigation");

		// Each call writes a partial file as a side effect and returns its name. Item templates
		// with the same name map to the same file.
		var itemTemplateInactiveFileName = checkConvert(itemTemplateInactive);
		var itemTemplateActiveFileName = checkConvert(itemTemplateActive);
		var itemTemplateOpenFileName = checkConvert(itemTemplateOpen);

		var result = new StringBuilder();

		#region Anfangscode

		// AppendLineFormat treats its text as a format string, so literal braces in the generated
		// script are doubled, as in "{{ return; }}".
		result.AppendLineFormat("<$");
		result.AppendLineFormat("var pageId = context.param(0, 0);");
		result.AppendLineFormat("var level = context.param(1, 1);");
		result.AppendLineFormat();
		result.AppendLineFormat("var p = project.getPage(pageId);");
		// Without a matching page, the script lists the top pages of the project folder. It stops
		// early when there are no child pages, or when the page has no visible and active
		// descendant.
		result.AppendLineFormat("var childPages = isNull(p) ? page.projectFolder.pages : p.pages;");
		result.AppendLineFormat();
		result.AppendLineFormat("if ( childPages.count<=0 || (!isNull(p) && !hasVisibleChildPages(p.id)) ) {{ return; }}");

		string menuLevelArg;
		if (menuLevelAsInt == -1)
		{
			menuLevelArg = string.Empty;
		}
		else
		{
			// For a fixed level, the script renders nothing for a page at a different level. It
			// also passes that level to each partial as a second argument, so level 2 becomes ",
			// 2".
			result.AppendLineFormat("if ( !isNull(p) && p.level!={0} ) {{ return; }}", menuLevelAsInt);
			menuLevelArg = $", {menuLevelAsInt}";
		}

		result.AppendLineFormat("$>");

		#endregion

		result.AppendLine(NavigationGridSyntaxConverter.Convert(gridTemplate.StartCode));

		result.AppendLineFormat();

		#region Schleife

		// A page is listed if it is visible or if the current page lies somewhere below it, so
		// hidden ancestors of the current page still appear.
		result.AppendLineFormat(@"
                <$
                for ( var i = 0; i < childPages.count; ++i ) {{
                    var p = childPages.item(i);
                    if ( p.visible || hasActiveChildPage(p.id) ) {{
                $>");

		// When all three file names match, one partial serves every page. When active and open
		// match, the current page and its ancestors use the active partial. Otherwise the current
		// page uses active, its ancestors use open, and all other pages use inactive.
		if (itemTemplateActiveFileName.EqualsNoCase(itemTemplateOpenFileName) && itemTemplateActiveFileName.EqualsNoCase(itemTemplateInactiveFileName))
		{
			result.AppendLineFormat("<$= system.partial(\"{0}\", p.id{1}) $>", itemTemplateActiveFileName, menuLevelArg);
		}
		else if (itemTemplateActiveFileName.EqualsNoCase(itemTemplateOpenFileName))
		{
			result.AppendLineFormat(@"
                        <$ if ( p.id==page.id || hasActiveChildPage(p.id) ) {{ $>
                            <$= system.partial(""{0}"", p.id{2}) $>
                        <$ }} else  {{ $>
                            <$= system.partial(""{1}"", p.id{2}) $>
                        <$ }} $>", itemTemplateActiveFileName, itemTemplateInactiveFileName, menuLevelArg);
		}
		else
		{
			result.AppendLineFormat(@"
                        <$ if ( p.id==page.id ) {{ $>
                            <$= system.partial(""{0}"", p.id{3}) $>
                        <$ }} else if ( hasActiveChildPage(p.id) ) {{ $>
                            <$= system.partial(""{1}"", p.id{3}) $>
                        <$ }} else  {{ $>
                            <$= system.partial(""{2}"", p.id{3}) $>
                        <$ }} $>", itemTemplateActiveFileName, itemTemplateOpenFileName, itemTemplateInactiveFileName, menuLevelArg);
		}
		result.AppendLineFormat(@"
                <$
                    }}
                }}
                $>");

		#endregion

		result.AppendLineFormat();

		result.AppendLine(NavigationGridSyntaxConverter.Convert(gridTemplate.EndCode));

		// hasActiveChildPage checks recursively whether the current page lies anywhere below
		// pageId. hasVisibleChildPages returns true if some descendant, at any depth, is both
		// visible and active.
		result.AppendLineFormat(@"
                <$
                function hasActiveChildPage(pageId) {{
	                var p = project.getPage(pageId);
	                var childPages = p.pages;

	                for ( var i = 0; i < childPages.count; ++i ) {{
		                var childPage = childPages.item(i);
		                if ( childPage.id === page.id || hasActiveChildPage(childPage.id) ) {{
			                return true;
		                }}
	                }}

	                return false;
                }}

                function hasVisibleChildPages(pageId) {{
	                var p = project.getPage(pageId);

	                if ( !isNull(p) ) {{
		                var cps = p.pages;

		                for ( var i = 0; i < cps.count; ++i ) {{
			                var cp = cps.item(i);
			                if ( cp.visible && cp.active || hasVisibleChildPages(cp.id) ) {{
				                return true;
			                }}
		                }}
	                }}

	                return false;
                }}
                $>");

		return result.ToString();
	}

	/// <summary>
	/// Wraps an item template in a preamble that reads the page id from the partial's first
	/// parameter into p, and rewrites its placeholders. A child converter on a cloned child context
	/// then processes the result and writes it to item-&lt;name&gt;.html in the partials folder.
	/// The method returns that file name for the grid script to reference.
	/// </summary>
	private string checkConvert(ItemTemplate itemTemplate)
	{
		// Es müssen eigene Teilseiten für die Navigationslevel angelegt werden.
		var fileName = "item-" + itemTemplate.Name + ".html";
		fileName = NorvoFen.ToolsConverterRuntime.Tools.PathHelper.MakeValidFileName(fileName);

		var result = new StringBuilder();

		#region Anfangscode

		result.AppendLineFormat("<$");
		result.AppendLineFormat("var pageId = context.param(0, 0);");
		result.AppendLineFormat("var p = project.getPage(pageId);");
		result.AppendLineFormat("$>");
		result.AppendLineFormat();

		#endregion

		result.AppendLine(NavigationGridSyntaxConverter.Convert(itemTemplate.TextCode));

		var navConverterForChild = new NavigationConverter(_context.CloneAsChild());

		navConverterForChild.Convert(new NavigationConverterSingleFragmentInformation()
		{
			FilePathToWriteTo = Path.Combine(_context.PartialsFolderPath, fileName),
			HtmlContentToProcess = result.ToString()
		});

		return fileName;
	}
	}

	// **********************************************************************
	internal static class NavigationGridSyntaxConverter
	{
	// *** Methoden ********************************************************

	public static string Convert(string html)
	{
		// Null, empty or whitespace-only input is returned unchanged.
		if (string.IsNullOrWhiteSpace(html))
			return html;

		html = html.Replace("#data(url)", "<$= p.url $>");
		html = html.Replace("#data(name)", "<$= p.name $>");
		// This is an exact text match, so only this literal conditional target snippet is
		// replaced. The replacement writes target="..." only when p.target is set.
		html = html.Replace(@"<$ if ( ""#data(url,target)"" != '' ) { $> target=""#data(url,target)""<$ } $>", "<$= p.target ? 'target=\"' + p.target + '\"' : '' $>");

		return html;
	}
	}
}
