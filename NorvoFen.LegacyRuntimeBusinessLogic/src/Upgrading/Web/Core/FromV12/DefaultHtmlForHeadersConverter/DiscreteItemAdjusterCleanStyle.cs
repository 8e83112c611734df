/*
 * Upgrades a V12 clean-style template to the newer header concept by rewriting four kinds of
 * template files with fixed text substitutions. Each override receives one file's content and runs
 * it through a chain of Replace calls, where each call's result is the input to the next, and then
 * returns the final string. The HTML, CSS, zptpl and configuration rewrites must agree with each
 * other. The setting renamed from headerimage-height to header-image-height in the CSS is the same
 * name that the new slide markup and the new configuration group use.
 */
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter;

/// <summary>
/// Modifies an V12 HTML design for decorators so that it works with the new header and/or decorator concept 
/// </summary>
internal class DiscreteItemAdjusterCleanStyle
	: DiscreteItemAdjusterBase
{
	/// <summary>
	/// For the page template, the loop that set the header flag by scanning active items with style
	/// "Header" is replaced by one expression. That expression asks the page whether its Header
	/// area holds an article, or whether the preview_show_empty_article_areas attribute is true.
	/// </summary>
	protected override string ProcessOneTemplateHtmlFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
	{

		// One counter is passed by ref to every Replace call in this method and is not reset
		// between calls, so whatever Replace records in it carries over from one call to the next.
		int replacedOccurrences = 0;

		// The replacement still declares and assigns header, because the fragments handled below
		// keep testing header = true after migration.
		templateHtmlFileContent = Replace
			(
				true,
				ref replacedOccurrences,
				templateHtmlFileContent,
				"<$ dim items : set items = Context.Scope.CurrentPage.ScriptingGetPageItems( Context.Scope.Library.VersioningVersion ) : dim h : for h=0 to items.Count-1 : dim item : set item = items(h) : if item.IsActive and item.StyleName = \"Header\" then : dim header : header = true : end if : next $>",
				"<!-- Has Article in Header -->\r\n\t\t<$\r\n\t\tdim header\r\n\t\theader = page_.HasArticleInArea(\"Header\") or page_.IsAttributeTrue(\"preview_show_empty_article_areas\")\r\n\t\t$>"
			);

		// Removes the page-level slides script, which read header-autoplay, header-bigtarget and
		// header-effect from template text. The rewritten header article markup in
		// ProcessOneTemplateZptplFile emits its own script instead.
		templateHtmlFileContent = Replace
			(
				true,
				ref replacedOccurrences,
				templateHtmlFileContent,
				"<$ if (header = true) then $><script type=\"text/javascript\">\r\n\t\t$(function(){$('#slides').slides({\r\n\t\t\tpreload:true,\r\n\t\t\tpreloadImage:'../_media/loading.gif',\r\n\t\t\t<$ if (\"#text(header-autoplay)\" = \"true\") then $>play: 5000,<$ end if $>\r\n\t\t\tbigTarget:#text(header-bigtarget),\r\n\t\t\teffect:'#text(header-effect)',\r\n\t\t\tfadeSpeed:300,\r\n\t\t\trandomize:#text(header-randomize),\r\n\t\t\tpagination:#text(header-pagination),\r\n\t\t\tgeneratePagination:#text(header-pagination)\r\n\t\t});});\r\n\t\t</script><$ end if $>",
			@""
			);

		// In the header grid, the combined area name "3 - Header" becomes area-name "Header" plus
		// orderposition "3", and the accepted article style widens from "Header" to "*". The else
		// branch that drew the header_image attribute at headerimage-height is dropped. The search
		// text contains exact CRLF and tab runs, so a file whose whitespace differs does not
		// contain it verbatim.
		templateHtmlFileContent = Replace
			(
				true,
				ref replacedOccurrences,
				templateHtmlFileContent,
				"<$ if (header = true) then $>\r\n\t\t\t<zp:grid type=\"area\">header\r\n\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t\t<zp:param name=\"area-name\" value=\"3 - Header\" />\r\n\t\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t\t<zp:param name=\"valid-articlestyle\" value=\"Header\" />\r\n\t\t\t</zp:grid>\r\n\t\t\t<$ else $>\r\n\t\t\t<$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\" then $><div id=\"header\"><img src=\"#attribute(header_image)\" width=\"890\" height=\"#text(headerimage-height)\" alt=\"\" /></div><$ end if $>\r\n\t\t<$ end if $>",
				"<$ if (header = true) then $>\r\n        \t<zp:grid type=\"area\">header\r\n\t\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t\t\t<zp:param name=\"area-name\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"orderposition\" value=\"3\" />\r\n\t\t\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"valid-articlestyle\" value=\"*\" />\r\n\t\t\t</zp:grid>\r\n\t\t<$ end if $>"
				);

		return templateHtmlFileContent;
	}

	/// <summary>
	/// Stylesheets only need the setting key renamed. For example, a reference to
	/// headerimage-height becomes header-image-height. The new name does not contain the old one as
	/// a substring, so rewritten text cannot match this search again.
	/// </summary>
	protected override string ProcessOneTemplateCssFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
	{

		int replacedOccurrences = 0;

		templateHtmlFileContent = Replace
			(
				true,
				ref replacedOccurrences,
				templateHtmlFileContent,
				@"headerimage-height",
				@"header-image-height"
			);

		return templateHtmlFileContent;
	}

	/// <summary>
	/// In the zptpl file, this drops the Header area grid that wrapped items in the slides
	/// container, retypes the standard header article to articlestyle SingleHeader, and replaces
	/// its per-article slide markup with markup that builds the whole slides container itself.
	/// </summary>
	protected override string ProcessOneTemplateZptplFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
	{

		int replacedOccurrences = 0;


		// This is the only call in the class that passes false as the first argument. The removed
		// grid supplied the div id="slides" wrapper and the prev and next links, and both reappear
		// inside the article markup written by the last substitution below.
		templateHtmlFileContent = Replace
			(
				false,
				ref replacedOccurrences,
				templateHtmlFileContent,
				// remove grand unified grid template
				//
				"<grid name=\"Header\" type=\"Area\" id=\"bb94d5c8-ad9a-44ef-82a6-38a8fc4863cc\">\r\n\t\t\t  <start><![CDATA[<div id=\"slides\"><div class=\"slides_container\">]]></start>\r\n\t\t\t  <end><![CDATA[</div><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a></div>\r\n\t\t]]></end>\r\n\t\t\t  <row1start><![CDATA[]]></row1start>\r\n\t\t\t  <row1end><![CDATA[]]></row1end>\r\n\t\t\t  <rowseparator><![CDATA[]]></rowseparator>\r\n\t\t\t  <row2start><![CDATA[]]></row2start>\r\n\t\t\t  <row2end><![CDATA[]]></row2end>\r\n\t\t\t  <columnstart><![CDATA[]]></columnstart>\r\n\t\t\t  <columnend><![CDATA[]]></columnend>\r\n\t\t\t  <columnseparator><![CDATA[]]></columnseparator>\r\n\t\t\t  <empty><![CDATA[]]></empty>\r\n\t\t\t  <description><![CDATA[]]></description>\r\n\t\t\t</grid>",
				string.Empty
			);


		// The search includes the closing quote after Header, so a style such as "HeaderWide" does
		// not match. A line like articlestyle="Header" title="x" becomes
		// articlestyle="SingleHeader" title="x", with the rest of the element untouched.
		templateHtmlFileContent = Replace
			(
				true,
				ref replacedOccurrences,
				templateHtmlFileContent,
				@"<item name=""Standard"" type=""Article"" articlestyle=""Header""",
				@"<item name=""Standard"" type=""Article"" articlestyle=""SingleHeader"""
			);

		// The old markup rendered one slide from the article's Bild and Text values. The new
		// markup loops i from 1 to header-count and reads header-title-i, header-description-i and
		// header-image-i. With header-count 2 it emits two slide divs, resolving header-image-1
		// and header-image-2 through GetImageAssetByObjectID, and it skips the img when the value
		// is empty or no asset comes back. The script is emitted only when numHeaders is greater
		// than 0. It reads autoplay, duration and effect from article data, which matches the
		// configuration rewrite dropping header-autoplay and header-effect.
		templateHtmlFileContent = Replace
			(
				true,
				ref replacedOccurrences,
				templateHtmlFileContent,
				"<div class=\"slide\">\r\n\t\t<$ if Context.Scope.CurrentArticle.Values.GetValue(\"Bild\") <> \"\" then $><img src=\"#data(Bild)\" width=\"890\" height=\"#text(headerimage-height)\" alt=\"#data(Bild, description)\" /><$ end if $>\r\n\t\t<$ if (Context.Scope.CurrentArticle.Name <> \"\") or (Context.Scope.CurrentArticle.Values.GetValue(\"Text\") <> \"\") then $><div class=\"caption\"><$ if Context.Scope.CurrentArticle.Name <> \"\" then $><span>#data(name)</span><$ end if $>#data(Text)</div><$ end if $>\r\n\t\t</div>",
				"<a id=\"a#data(id)\"></a>\r\n        <div id=\"slides\"><div class=\"slides_container\" #text(inline-editing-header-article)>\r\n\t\t\t<$\r\n\t\t\tdim numHeaders\r\n\t\t\tnumHeaders = article_.GetValue(\"header-count\")\r\n\r\n\t\t\tdim i\r\n\t\t\tfor i = 1 to numHeaders\r\n\t\t\t\tdim headerTitle\r\n\t\t\t\theaderTitle = article_.GetValue(\"header-title-\" & i)\r\n\r\n\t\t\t\tdim headerDescription\r\n\t\t\t\theaderDescription = article_.GetValue(\"header-description-\" & i)\r\n\r\n\t\t\t\tdim headerImage\r\n\t\t\t\theaderImage = article_.GetValue(\"header-image-\" & i)\r\n\r\n\t\t\t\tdim asset\r\n\t\t\t\tset asset = project_.GetImageAssetByObjectID(headerImage)\r\n\t\t\t$>\r\n\t\t\t\t<div class=\"slide\">\r\n\t\t\t\t\t<$ if headerImage <> \"\" AND NOT isnothing(asset) then $>\r\n\t\t\t\t\t\t<img src=\"<$=asset.GetVirtualPathRelative(\"workingcopy\")$>\" width=\"890\" height=\"#text(header-image-height)\" alt=\"<$=lib_.StripAllHtmlTags(lib_.RenderText(asset.Description))$>\" />\r\n\t\t\t\t\t<$ end if $>\r\n\t\t\t\t\t<$ if headerTitle <> \"\" OR headerDescription <> \"\" then $>\r\n\t\t\t\t\t\t<div class=\"caption\">\r\n\t\t\t\t\t\t\t<$ if headerTitle <> \"\" then $>\r\n\t\t\t\t\t\t\t\t<span><$=headerTitle$></span>\r\n\t\t\t\t\t\t\t<$ end if $>\r\n\t\t\t\t\t\t\t<$=headerDescription$>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t<$ end if $>\r\n\t\t\t\t</div>\r\n\t\t\t<$ next $>\r\n\t\t</div><$ if \"#text(header-navicons)\" = \"true\" then $><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a><$ end if $></div>\r\n\t\t\r\n\t\t<$ if numHeaders > 0 then $>\r\n\t\t\t<script type=\"text/javascript\" src=\"../_media/slides.min.jquery.js\"></script>\r\n\t\t\t<script type=\"text/javascript\">\r\n\t\t\t\t$(function(){\r\n\t\t\t\t\t$('#slides').slides({\r\n\t\t\t\t\t\tpreload: true,\r\n\t\t\t\t\t\tpreloadImage: '../_media/loading.gif',\r\n\t\t\t\t\t\t<$ if IsTrue(\"#data(autoplay)\") then $>play: #data(duration),<$ end if $>\r\n\t\t\t\t\t\teffect: '#data(effect)',\r\n\t\t\t\t\t\tfadeSpeed: 300,\r\n\t\t\t\t\t\trandomize:#text(header-randomize),\r\n\t\t\t\t\t\tpagination:#text(header-pagination),\r\n\t\t\t\t\t\tgeneratePagination:#text(header-pagination)\r\n\t\t\t\t\t});\r\n\t\t\t\t\t$(window).keyup(function(e){\r\n\t\t\t\t\t\tvar key = e.which | e.keyCode;\r\n\t\t\t\t\t\tif(key === 37){$('a.prev').click();}\r\n\t\t\t\t\t\telse if(key === 39){$('a.next').click();}\r\n\t\t\t\t\t});\r\n\t\t\t\t});\r\n\t\t\t</script>\r\n\t\t<$ end if $>"
			);


		return templateHtmlFileContent;
	}

	/// <summary>
	/// For the template configuration, the area-level header settings group is swapped for groups
	/// that configure the header article style.
	/// </summary>
	protected override string ProcessOneTemplateConfigurationFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
	{

		int replacedOccurrences = 0;

		// The old Einstellungen group held effect, autoplay, random image, click-to-advance,
		// pagination and headerimage-height. The new text has a Bild group with
		// header-image-height at the same default of 350, plus hidden width and area items. It
		// also has an Einstellungen group with navicons, pagination and randomize. header-navicons
		// is the setting the new slide markup tests before writing the prev and next links.
		templateHtmlFileContent = Replace
			(
				true,
				ref replacedOccurrences,
				templateHtmlFileContent,
				// area configuration for header settings
				//
				"<group name=\"Einstellungen\">\r\n        <item uniqueID=\"header-effect\" name=\"Effekt\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"fade\">\r\n          <listEntries>\r\n            <entry name=\"Einblenden\" value=\"fade\" />\r\n            <entry name=\"Sliden\" value=\"slide\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-autoplay\" name=\"Autoplay\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-bigtarget\" name=\"Mit Klick weiter\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"headerimage-height\" name=\"Höhe\" editorType=\"System.Int32\" themeItemUniqueID=\"\" defaultValue=\"350\" />\r\n\t\t</group>",
				// clean articlestyle configuration
				//
				"<group name=\"Bild\">\r\n        <item uniqueID=\"header-image-height\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"350\" />\r\n        <item uniqueID=\"header-image-width\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"890\" visibility=\"None\" />\r\n        <item uniqueID=\"contentcopy-max-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"890\" visibility=\"None\" />\r\n        <item uniqueID=\"header-image-area\" name=\"Bereich\" editorType=\"System.String\" defaultValue=\"Header\" visibility=\"None\" />\r\n      \t</group>\r\n      \t<group name=\"Einstellungen\">\r\n      \t<item uniqueID=\"header-navicons\" name=\"Richtungs-Buttons\" editorType=\"Zeta.ListSelection\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"zeigen\" value=\"true\" />\r\n            <entry name=\"verbergen\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t<item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n\t\t<item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n\t\t</group>"
			);

		return templateHtmlFileContent;
	}


}
