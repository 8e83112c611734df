/*
 * Rewrites one specific header-slideshow layout to a model where slides come from a single header
 * article. In HTML templates, the flag that scanned page items for Header-styled articles becomes
 * a HasArticleInArea check, the inline slides script is dropped, and the header block keeps only
 * its area grid. In CSS, headerimage-height is renamed to header-image-height. In .zptpl files,
 * the Header area grid is removed, the Standard article style becomes SingleHeader, and the
 * single-slide markup becomes a loop over numbered header values with its own script. The settings
 * group in configuration.xml is swapped for a new set of items. Every replacement leaves the text
 * as it is when the old snippet is not found.
 */
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
	/// <summary>
	/// Every override ignores its project and file arguments and works only on the text it is
	/// given.
	/// </summary>
	internal class DiscreteItemAdjusterInfoBlueAndGreen : DiscreteItemAdjusterBase	
	{
		protected override string ProcessOneTemplateHtmlFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
		{
			// A local is needed because Replace takes the counter by ref.
			int replaceCounter = 0; // NOTE: unused but needed

			// Swaps the loop that set header from the active Header-styled page items for a header
			// flag from HasArticleInArea("Header") or the preview_show_empty_article_areas
			// attribute. The third replacement's "if (header = true)" relies on that variable.
			templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent, 
				"<$ dim items : set items = Context.Scope.CurrentPage.ScriptingGetPageItems( Context.Scope.Library.VersioningVersion ) : dim h : for h=0 to items.Count-1 : dim item : set item = items(h) : if item.IsActive and item.StyleName = \"Header\" then : dim header : header = true : end if : next $>", 
				"<!-- Has Article in Header -->\r\n\t\t<$\r\n\t\tdim header\r\n\t\theader = page_.HasArticleInArea(\"Header\") or page_.IsAttributeTrue(\"preview_show_empty_article_areas\")\r\n\t\t$>");
			// Deletes the header-guarded slides script, which was driven by the header-autoplay,
			// header-effect and header-bigtarget text values. The .zptpl replacement below emits a
			// script of its own.
			templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent, 
				"<$ if (header = true) then $><script type=\"text/javascript\">\r\n\t\t$(function(){$('#slides').slides({\r\n\t\t\tpreload:true,\r\n\t\t\tpreloadImage:'../_media/loading.gif',\r\n\t\t\t<$ if (\"#text(header-autoplay)\" = \"true\") then $>play: 5000,<$ end if $>\r\n\t\t\tbigTarget:#text(header-bigtarget),\r\n\t\t\teffect:'#text(header-effect)',\r\n\t\t\tfadeSpeed:300,\r\n\t\t\trandomize:#text(header-randomize),\r\n\t\t\tpagination:#text(header-pagination),\r\n\t\t\tgeneratePagination:#text(header-pagination)\r\n\t\t});});\r\n\t\t</script><$ end if $>", 
				string.Empty);

			{
				// The new block keeps only the area grid. Its area-name "3 - Header" is split into
				// area-name "Header" plus orderposition 3, and valid-articlestyle widens from
				// "Header" to "*". The else branch, which built a header div from the inherited
				// header_text, header_title and header_image attributes, is dropped, so pages
				// without a header article no longer render that fallback.
				templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent, 
					"<$ if (header = true) then $>\r\n\t\t<zp:grid type=\"area\">header\r\n\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t<zp:param name=\"area-name\" value=\"3 - Header\" />\r\n\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t<zp:param name=\"valid-articlestyle\" value=\"Header\" />\r\n\t\t</zp:grid>\r\n\t\t<$ else $>\r\n\t\t\t<$ if (Context.Scope.CurrentPage.GetInheritedAttribute(\"header_text\").Value <> \"\") or (Context.Scope.CurrentPage.GetInheritedAttribute(\"header_title\").Value <> \"\") or (Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\") then $><div id=\"header\"><div class=\"slide\">\r\n\t\t\t\t<div class=\"text\"<$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\" then $> style=\"width:580px\"<$ end if $>><$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_title\").Value <> \"\" then $><span>#attribute(header_title)</span><$ end if $>#attribute(header_text)</div>\r\n\t\t\t\t<$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\" then $><div class=\"image\"><img src=\"#attribute(header_image)\" width=\"295\" height=\"#text(headerimage-height)\" alt=\"#attribute(header_title)\" /></div><div class=\"shadow\">&nbsp;</div><$ end if $><div class=\"clearx\"></div>\r\n\t\t\t</div></div><$ end if $>\r\n\t\t<$ end if $>", 
					"<$ if (header = true) then $>\r\n        \t<zp:grid type=\"area\">header\r\n\t\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t\t\t<zp:param name=\"area-name\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"orderposition\" value=\"3\" />\r\n\t\t\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"valid-articlestyle\" value=\"*\" />\r\n\t\t\t</zp:grid>\r\n\t\t<$ end if $>");
			}

			return templateHtmlFileContent;
		}

		/// <summary>
		/// The pattern has no spaces, so the whitespace flag has no effect here. Because matching
		/// ignores case and works on substrings, any name containing headerimage-height, in any
		/// letter case, is renamed as well.
		/// </summary>
		protected override string ProcessOneTemplateCssFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
		{
			int replaceCounter = 0; // NOTE: unused but needed

			templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent, 
				"headerimage-height", "header-image-height");
			return templateHtmlFileContent;
		}

		/// <summary>
		/// Adjust also sends the layout folder's template.xml files through this hook.
		/// </summary>
		protected override string ProcessOneTemplateZptplFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
		{
			int replaceCounter = 0; // NOTE: unused but needed

			{
				// Here whitespaceAsOneOrMore is false, so each space or indentation run becomes
				// \s*, and the grid definition matches whether or not whitespace appears between
				// its elements. Removing the Header area grid drops the slides wrapper markup that
				// its start and end fragments supplied.
				templateHtmlFileContent = Replace(false, ref replaceCounter, templateHtmlFileContent,
					"<grid name=\"Header\" type=\"Area\" id=\"52f76d3d-583c-4ff7-9fd4-348ebfb0a983\">\r\n\t\t  <start><![CDATA[<div id=\"slides\"><div class=\"slides_container\">]]></start>\r\n\t\t  <end><![CDATA[</div><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a></div>]]></end>\r\n\t\t  <row1start><![CDATA[]]></row1start>\r\n\t\t  <row1end><![CDATA[]]></row1end>\r\n\t\t  <rowseparator><![CDATA[]]></rowseparator>\r\n\t\t  <row2start><![CDATA[]]></row2start>\r\n\t\t  <row2end><![CDATA[]]></row2end>\r\n\t\t  <columnstart><![CDATA[]]></columnstart>\r\n\t\t  <columnend><![CDATA[]]></columnend>\r\n\t\t  <columnseparator><![CDATA[]]></columnseparator>\r\n\t\t  <empty><![CDATA[]]></empty>\r\n\t\t  <description><![CDATA[]]></description>\r\n\t\t</grid>",
					string.Empty);
				// The pattern stops before the end of the tag, so any other attributes on that
				// item are kept and only the article style changes.
				templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent,
					"<item name=\"Standard\" type=\"Article\" articlestyle=\"Header\"",
					"<item name=\"Standard\" type=\"Article\" articlestyle=\"SingleHeader\"");
				// The old slide read Bild, name and Text from the article. The new markup loops i
				// from 1 to the article's header-count value, reading header-title-i,
				// header-description-i and header-image-i. It resolves each image through
				// GetImageAssetByObjectID and skips the image when no asset is found. The slides
				// script is emitted only when numHeaders > 0 and takes autoplay, duration and
				// effect from article data. It also maps key codes 37 and 39 to the prev and next
				// links.
				templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent,
					"<div class=\"slide\">\r\n\t\t\t<div class=\"text\"<$ if Context.Scope.CurrentArticle.Values.GetValue(\"Bild\") <> \"\" then $> style=\"width:580px\"<$ end if $>><$ if Context.Scope.CurrentArticle.Name <> \"\" then $><span>#data(name)</span><$ end if $>#data(Text)</div>\r\n\t\t\t<$ if Context.Scope.CurrentArticle.Values.GetValue(\"Bild\") <> \"\" then $><div class=\"image\"><img src=\"#data(Bild)\" width=\"295\" height=\"#text(headerimage-height)\" alt=\"#data(Bild, description)\" /></div><div class=\"shadow\">&nbsp;</div><$ end if $><div class=\"clearx\"></div>\r\n\t\t</div>",
					"<a id=\"a#data(id)\"></a>\r\n        <div id=\"slides\"><div class=\"slides_container\" #text(inline-editing-header-article)>\r\n\t\t\t<$\r\n\t\t\tdim numHeaders\r\n\t\t\tnumHeaders = article_.GetValue(\"header-count\")\r\n\r\n\t\t\tdim i\r\n\t\t\tfor i = 1 to numHeaders\r\n\t\t\t\tdim headerTitle\r\n\t\t\t\theaderTitle = article_.GetValue(\"header-title-\" & i)\r\n\r\n\t\t\t\tdim headerDescription\r\n\t\t\t\theaderDescription = article_.GetValue(\"header-description-\" & i)\r\n\r\n\t\t\t\tdim headerImage\r\n\t\t\t\theaderImage = article_.GetValue(\"header-image-\" & i)\r\n\r\n\t\t\t\tdim asset\r\n\t\t\t\tset asset = project_.GetImageAssetByObjectID(headerImage)\r\n\t\t\t$>\r\n\t\t\t\t<div class=\"slide\">\r\n\t\t\t\t\t<$ if headerTitle <> \"\" OR headerDescription <> \"\" then $>\r\n\t\t\t\t\t\t<div class=\"text\"<$ if headerImage <> \"\" then $> style=\"width:580px\"<$ end if $>>\r\n\t\t\t\t\t\t\t<$ if headerTitle <> \"\" then $>\r\n\t\t\t\t\t\t\t\t<span><$=headerTitle$></span>\r\n\t\t\t\t\t\t\t<$ end if $>\r\n\t\t\t\t\t\t\t<$=headerDescription$>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t<$ end if $>\r\n\t\t\t\t\t<$ if headerImage <> \"\" AND NOT isnothing(asset) then $>\r\n\t\t\t\t\t\t<div class=\"image\">\r\n\t\t\t\t\t\t\t<img src=\"<$=asset.GetVirtualPathRelative(\"workingcopy\")$>\" width=\"295\" height=\"#text(header-image-height)\" alt=\"<$=lib_.StripAllHtmlTags(lib_.RenderText(asset.Description))$>\" />\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t\t<div class=\"shadow\">&nbsp;</div>\t\t\t\r\n\t\t\t\t\t<$ end if $>\r\n\t\t\t\t\t<div class=\"clearx\"></div>\r\n\t\t\t\t</div>\r\n\t\t\t<$ next $>\r\n\t\t</div><$ if \"#text(header-navicons)\" = \"true\" then $><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a><$ end if $></div>\r\n\t\t\r\n\t\t<$ if numHeaders > 0 then $>\r\n\t\t\t<script type=\"text/javascript\" src=\"../_media/slides.min.jquery.js\"></script>\r\n\t\t\t<script type=\"text/javascript\">\r\n\t\t\t\t$(function(){\r\n\t\t\t\t\t$('#slides').slides({\r\n\t\t\t\t\t\tpreload: true,\r\n\t\t\t\t\t\tpreloadImage: '../_media/loading.gif',\r\n\t\t\t\t\t\t<$ if IsTrue(\"#data(autoplay)\") then $>play: #data(duration),<$ end if $>\r\n\t\t\t\t\t\teffect: '#data(effect)',\r\n\t\t\t\t\t\tfadeSpeed: 300,\r\n\t\t\t\t\t\trandomize:#text(header-randomize),\r\n\t\t\t\t\t\tpagination:#text(header-pagination),\r\n\t\t\t\t\t\tgeneratePagination:#text(header-pagination)\r\n\t\t\t\t\t});\r\n\t\t\t\t\t$(window).keyup(function(e){\r\n\t\t\t\t\t\tvar key = e.which | e.keyCode;\r\n\t\t\t\t\t\tif(key === 37){$('a.prev').click();}\r\n\t\t\t\t\t\telse if(key === 39){$('a.next').click();}\r\n\t\t\t\t\t});\r\n\t\t\t\t});\r\n\t\t\t</script>\r\n\t\t<$ end if $>");
			}

			return templateHtmlFileContent;
		}

		/// <summary>
		/// Both replacements turn old settings groups into the same new group. The two old variants
		/// differ only in header-effect's default (fade or slide), so at most one of them can match
		/// a given group.
		/// </summary>
		protected override string ProcessOneTemplateConfigurationFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
		{
			int replaceCounter = 0; // NOTE: unused but needed

			// Handles the fade-default variant. The new group drops themeItemUniqueID and the
			// header-effect, header-autoplay and header-bigtarget items. It adds hidden items for
			// header-image-height (formula @headerimage-height), header-image-width 295,
			// header-image-area Header and contentcopy-max-image-width 920, plus a visible
			// header-navicons choice. The pagination and randomize defaults change from true to
			// false.
			templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent, 
				"<group name=\"Einstellungen\">\r\n        <item uniqueID=\"header-height\" name=\"Höhe\" editorType=\"System.Int32\" themeItemUniqueID=\"\" defaultValue=\"220\" />\r\n        <item uniqueID=\"header-effect\" name=\"Effekt\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"fade\">\r\n          <listEntries>\r\n            <entry name=\"Einblenden\" value=\"fade\" />\r\n            <entry name=\"Sliden\" value=\"slide\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-autoplay\" name=\"Autoplay\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-bigtarget\" name=\"Mit Klick weiter\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t</group>", 
				"<group name=\"Einstellungen\">\r\n        <item uniqueID=\"header-height\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"220\" />\r\n        <item uniqueID=\"header-image-height\" name=\"Höhe\" editorType=\"System.Int32\" formula=\"@headerimage-height\" visibility=\"None\" />\r\n        <item uniqueID=\"header-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"295\" visibility=\"None\" />\r\n        <item uniqueID=\"header-image-area\" name=\"Bereich\" editorType=\"System.String\" defaultValue=\"Header\" visibility=\"None\" />\r\n        <item uniqueID=\"contentcopy-max-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"920\" visibility=\"None\" />\r\n        <item uniqueID=\"header-navicons\" name=\"Richtungs-Buttons\" editorType=\"Zeta.ListSelection\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"zeigen\" value=\"true\" />\r\n            <entry name=\"verbergen\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t<item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n\t\t<item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t</group>");
			// Same mapping for the variant whose header-effect default is slide. If a file had
			// both variants, both would be replaced, and replaceCounter would still end up at most
			// 2 across the two calls.
			templateHtmlFileContent = Replace(true, ref replaceCounter, templateHtmlFileContent,
				"<group name=\"Einstellungen\">\r\n        <item uniqueID=\"header-height\" name=\"Höhe\" editorType=\"System.Int32\" themeItemUniqueID=\"\" defaultValue=\"220\" />\r\n        <item uniqueID=\"header-effect\" name=\"Effekt\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"slide\">\r\n          <listEntries>\r\n            <entry name=\"Einblenden\" value=\"fade\" />\r\n            <entry name=\"Sliden\" value=\"slide\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-autoplay\" name=\"Autoplay\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-bigtarget\" name=\"Mit Klick weiter\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t</group>",
				"<group name=\"Einstellungen\">\r\n        <item uniqueID=\"header-height\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"220\" />\r\n        <item uniqueID=\"header-image-height\" name=\"Höhe\" editorType=\"System.Int32\" formula=\"@headerimage-height\" visibility=\"None\" />\r\n        <item uniqueID=\"header-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"295\" visibility=\"None\" />\r\n        <item uniqueID=\"header-image-area\" name=\"Bereich\" editorType=\"System.String\" defaultValue=\"Header\" visibility=\"None\" />\r\n        <item uniqueID=\"contentcopy-max-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"920\" visibility=\"None\" />\r\n        <item uniqueID=\"header-navicons\" name=\"Richtungs-Buttons\" editorType=\"Zeta.ListSelection\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"zeigen\" value=\"true\" />\r\n            <entry name=\"verbergen\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t<item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n\t\t<item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t</group>");

			// Returns the input text unchanged when neither variant matched, apart from the area
			// renaming that Replace applies.
			return templateHtmlFileContent;
		}

	}
}
