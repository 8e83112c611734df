/*
 * Rewrites one theme's templates so the header slideshow comes from one article holding numbered
 * header entries instead of a grid of separate "Header" articles. The base class supplies the
 * Replace helper and calls one override per template kind: HTML page templates, CSS, zptpl article
 * templates and configuration files. Each override passes the file content through a fixed chain
 * of literal search-and-replace steps and returns the result. The steps across file kinds depend
 * on each other: "headerimage-height" becomes "header-image-height" in CSS, configuration and the
 * new article markup, and the slideshow script removed from the page template reappears inside the
 * new header article markup.
 */
#region

using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion //using

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    /// <summary>
    /// DiscreteItemAdjusterCleanStyle
    /// </summary>
    internal class DiscreteItemAdjusterCleanStyle : DiscreteItemAdjusterBase
    {
        /// <summary>
        /// ProcessOneTemplateHtmlFile
        /// </summary>
        protected override string ProcessOneTemplateHtmlFile( WebProject project, string templateHtmlFileContent, ZlpFileInfo file )
        {
            // A single counter is handed by reference to each Replace call below.
            int numberOfReplacements = 0;

            // Swaps the script loop over every page item, which looked for an active item of style
            // "Header", for one call to page_.HasArticleInArea("Header"). It also sets header when
            // the preview attribute for empty article areas is true. The next two steps still
            // search for "if (header = true)", so the variable must keep the name header.
            templateHtmlFileContent = Replace(
                true,
                ref numberOfReplacements,
                templateHtmlFileContent,
                "<$ dim items : set items = Context.Scope.CurrentPage.ScriptingGetPageItems( Context.Scope.Library.VersioningVersion ) : dim h : for h=0 to items.Count-1 : dim item : set item = items(h) : if item.IsActive and item.StyleName = \"Header\" then : dim header : header = true : end if : next $>",
                "<!-- Has Article in Header -->\r\n\t\t<$\r\n\t\tdim header\r\n\t\theader = page_.HasArticleInArea(\"Header\") or page_.IsAttributeTrue(\"preview_show_empty_article_areas\")\r\n\t\t$>" );

            // Deletes the page-level slides script, which read "header-autoplay",
            // "header-bigtarget" and "header-effect". The configuration step removes those
            // options, and the zptpl step writes a replacement script inside the header article.
            templateHtmlFileContent = Replace(
                true,
                ref numberOfReplacements,
                templateHtmlFileContent,
                "<$ if (header = true) then $><script type=\"text/javascript\">\r\n\t\t$(function(){$('#slides').slides({\r\n\t\t\tpreload:true,\r\n\t\t\tpreloadImage:'../_media/loading.gif',\r\n\t\t\t<$ if (\"#text(header-autoplay)\" = \"true\") then $>play: 5000,<$ end if $>\r\n\t\t\tbigTarget:#text(header-bigtarget),\r\n\t\t\teffect:'#text(header-effect)',\r\n\t\t\tfadeSpeed:300,\r\n\t\t\trandomize:#text(header-randomize),\r\n\t\t\tpagination:#text(header-pagination),\r\n\t\t\tgeneratePagination:#text(header-pagination)\r\n\t\t});});\r\n\t\t</script><$ end if $>",
                string.Empty );

            // Rewrites the header grid block. The area name "3 - Header" splits into area-name
            // "Header" plus orderposition 3, and the allowed article style widens from "Header" to
            // "*". The else branch is dropped: it showed the inherited header_image attribute when
            // no header article existed, so such pages now get no header markup from this block.
            templateHtmlFileContent = Replace(
                true,
                ref numberOfReplacements,
                templateHtmlFileContent,
                "<$ if (header = true) then $>\r\n\t\t\t<zp:grid type=\"area\">header\r\n\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t\t<zp:param name=\"area-name\" value=\"3 - Header\" />\r\n\t\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t\t<zp:param name=\"valid-articlestyle\" value=\"Header\" />\r\n\t\t\t</zp:grid>\r\n\t\t\t<$ else $>\r\n\t\t\t<$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\" then $><div id=\"header\"><img src=\"#attribute(header_image)\" width=\"890\" height=\"#text(headerimage-height)\" alt=\"\" /></div><$ end if $>\r\n\t\t<$ end if $>",
                "<$ if (header = true) then $>\r\n        \t<zp:grid type=\"area\">header\r\n\t\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t\t\t<zp:param name=\"area-name\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"orderposition\" value=\"3\" />\r\n\t\t\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"valid-articlestyle\" value=\"*\" />\r\n\t\t\t</zp:grid>\r\n\t\t<$ end if $>" );

            return templateHtmlFileContent;
        }

        /// <summary>
        /// ProcessOneTemplateCssFile
        /// </summary>
        protected override string ProcessOneTemplateCssFile( WebProject project, string templateHtmlFileContent, ZlpFileInfo file )
        {
            // CSS only needs the option rename, so this method makes a single replacement.
            int numberOfReplacements = 0;

            // Renames the option key to match the configuration group written by
            // ProcessOneTemplateConfigurationFile. The old key is not a substring of the new one,
            // so text that already uses "header-image-height" holds no match.
            templateHtmlFileContent = Replace(
                true,
                ref numberOfReplacements,
                templateHtmlFileContent,
                "headerimage-height",
                "header-image-height" );
            return templateHtmlFileContent;
        }

        /// <summary>
        /// ProcessOneTemplateZptplFile
        /// </summary>
        protected override string ProcessOneTemplateZptplFile( WebProject project, string templateHtmlFileContent, ZlpFileInfo file )
        {
            int numberOfReplacements = 0;

            // Removes the "Header" area grid with the given id. Its start and end wrapped the
            // content in the slides div and the prev/next links, which the new article markup now
            // writes itself; keeping both would nest two elements with id "slides". Unlike the
            // other steps, this call passes false as the first argument.
            templateHtmlFileContent = Replace(
                false,
                ref numberOfReplacements,
                templateHtmlFileContent,
                "<grid name=\"Header\" type=\"Area\" id=\"bb94d5c8-ad9a-44ef-82a6-38a8fc4863cc\">\r\n\t\t\t  <start><![CDATA[<div id=\"slides\"><div class=\"slides_container\">]]></start>\r\n\t\t\t  <end><![CDATA[</div><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a></div>\r\n\t\t]]></end>\r\n\t\t\t  <row1start><![CDATA[]]></row1start>\r\n\t\t\t  <row1end><![CDATA[]]></row1end>\r\n\t\t\t  <rowseparator><![CDATA[]]></rowseparator>\r\n\t\t\t  <row2start><![CDATA[]]></row2start>\r\n\t\t\t  <row2end><![CDATA[]]></row2end>\r\n\t\t\t  <columnstart><![CDATA[]]></columnstart>\r\n\t\t\t  <columnend><![CDATA[]]></columnend>\r\n\t\t\t  <columnseparator><![CDATA[]]></columnseparator>\r\n\t\t\t  <empty><![CDATA[]]></empty>\r\n\t\t\t  <description><![CDATA[]]></description>\r\n\t\t\t</grid>",
                string.Empty );

            // Moves the "Standard" article item from the "Header" to the "SingleHeader" article
            // style. The match stops at the attribute's closing quote, so any later attributes on
            // the tag stay unchanged.
            templateHtmlFileContent = Replace(
                true,
                ref numberOfReplacements,
                templateHtmlFileContent,
                @"<item name=""Standard"" type=""Article"" articlestyle=""Header""",
                @"<item name=""Standard"" type=""Article"" articlestyle=""SingleHeader""" );

            // Replaces the single-image slide, built from "Bild", "Text" and the article name,
            // with a loop over numbered values. With header-count 3 it reads header-title-1 to -3,
            // header-description-1 to -3 and header-image-1 to -3, and writes three slide divs. An
            // image appears only when its id is non-empty and GetImageAssetByObjectID finds an
            // asset; a caption appears only when title or description is non-empty. Prev/next
            // links need header-navicons "true". The script loads only for a count above zero,
            // plays with #data(duration) when autoplay is true, and maps keys 37 and 39 to prev
            // and next.
            templateHtmlFileContent = Replace(
                true,
                ref numberOfReplacements,
                templateHtmlFileContent,
                "<div class=\"slide\">\r\n\t\t<$ if Context.Scope.CurrentArticle.Values.GetValue(\"Bild\") <> \"\" then $><img src=\"#data(Bild)\" width=\"890\" height=\"#text(headerimage-height)\" alt=\"#data(Bild, description)\" /><$ end if $>\r\n\t\t<$ if (Context.Scope.CurrentArticle.Name <> \"\") or (Context.Scope.CurrentArticle.Values.GetValue(\"Text\") <> \"\") then $><div class=\"caption\"><$ if Context.Scope.CurrentArticle.Name <> \"\" then $><span>#data(name)</span><$ end if $>#data(Text)</div><$ end if $>\r\n\t\t</div>",
                "<a id=\"a#data(id)\"></a>\r\n        <div id=\"slides\"><div class=\"slides_container\" #text(inline-editing-header-article)>\r\n\t\t\t<$\r\n\t\t\tdim numHeaders\r\n\t\t\tnumHeaders = article_.GetValue(\"header-count\")\r\n\r\n\t\t\tdim i\r\n\t\t\tfor i = 1 to numHeaders\r\n\t\t\t\tdim headerTitle\r\n\t\t\t\theaderTitle = article_.GetValue(\"header-title-\" & i)\r\n\r\n\t\t\t\tdim headerDescription\r\n\t\t\t\theaderDescription = article_.GetValue(\"header-description-\" & i)\r\n\r\n\t\t\t\tdim headerImage\r\n\t\t\t\theaderImage = article_.GetValue(\"header-image-\" & i)\r\n\r\n\t\t\t\tdim asset\r\n\t\t\t\tset asset = project_.GetImageAssetByObjectID(headerImage)\r\n\t\t\t$>\r\n\t\t\t\t<div class=\"slide\">\r\n\t\t\t\t\t<$ if headerImage <> \"\" AND NOT isnothing(asset) then $>\r\n\t\t\t\t\t\t<img src=\"<$=asset.GetVirtualPathRelative(\"workingcopy\")$>\" width=\"890\" height=\"#text(header-image-height)\" alt=\"<$=lib_.StripAllHtmlTags(lib_.RenderText(asset.Description))$>\" />\r\n\t\t\t\t\t<$ end if $>\r\n\t\t\t\t\t<$ if headerTitle <> \"\" OR headerDescription <> \"\" then $>\r\n\t\t\t\t\t\t<div class=\"caption\">\r\n\t\t\t\t\t\t\t<$ if headerTitle <> \"\" then $>\r\n\t\t\t\t\t\t\t\t<span><$=headerTitle$></span>\r\n\t\t\t\t\t\t\t<$ end if $>\r\n\t\t\t\t\t\t\t<$=headerDescription$>\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t<$ end if $>\r\n\t\t\t\t</div>\r\n\t\t\t<$ next $>\r\n\t\t</div><$ if \"#text(header-navicons)\" = \"true\" then $><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a><$ end if $></div>\r\n\t\t\r\n\t\t<$ if numHeaders > 0 then $>\r\n\t\t\t<script type=\"text/javascript\" src=\"../_media/slides.min.jquery.js\"></script>\r\n\t\t\t<script type=\"text/javascript\">\r\n\t\t\t\t$(function(){\r\n\t\t\t\t\t$('#slides').slides({\r\n\t\t\t\t\t\tpreload: true,\r\n\t\t\t\t\t\tpreloadImage: '../_media/loading.gif',\r\n\t\t\t\t\t\t<$ if IsTrue(\"#data(autoplay)\") then $>play: #data(duration),<$ end if $>\r\n\t\t\t\t\t\teffect: '#data(effect)',\r\n\t\t\t\t\t\tfadeSpeed: 300,\r\n\t\t\t\t\t\trandomize:#text(header-randomize),\r\n\t\t\t\t\t\tpagination:#text(header-pagination),\r\n\t\t\t\t\t\tgeneratePagination:#text(header-pagination)\r\n\t\t\t\t\t});\r\n\t\t\t\t\t$(window).keyup(function(e){\r\n\t\t\t\t\t\tvar key = e.which | e.keyCode;\r\n\t\t\t\t\t\tif(key === 37){$('a.prev').click();}\r\n\t\t\t\t\t\telse if(key === 39){$('a.next').click();}\r\n\t\t\t\t\t});\r\n\t\t\t\t});\r\n\t\t\t</script>\r\n\t\t<$ end if $>" );

            return templateHtmlFileContent;
        }

        /// <summary>
        /// ProcessOneTemplateConfigurationFile
        /// </summary>
        protected override string ProcessOneTemplateConfigurationFile( WebProject project, string templateHtmlFileContent, ZlpFileInfo file )
        {
            int numberOfReplacements = 0;

            // Replaces the old "Einstellungen" group with a "Bild" group and a smaller
            // "Einstellungen" group. The image height keeps its default of 350 under the key
            // "header-image-height", and hidden items add width 890, a content image maximum width
            // of 890 and the area "Header". Effect, autoplay and click-to-advance leave the theme
            // settings, because the new article script reads effect, autoplay and duration from
            // the article's own data. "header-navicons" (default true) is added to switch the
            // prev/next links.
            templateHtmlFileContent = Replace(
                true,
                ref numberOfReplacements,
                templateHtmlFileContent,
                "<group name=\"Einstellungen\">\r\n        <item uniqueID=\"header-effect\" name=\"Effekt\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"fade\">\r\n          <listEntries>\r\n            <entry name=\"Einblenden\" value=\"fade\" />\r\n            <entry name=\"Sliden\" value=\"slide\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-autoplay\" name=\"Autoplay\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-bigtarget\" name=\"Mit Klick weiter\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" themeItemUniqueID=\"\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n        <item uniqueID=\"headerimage-height\" name=\"Höhe\" editorType=\"System.Int32\" themeItemUniqueID=\"\" defaultValue=\"350\" />\r\n\t\t</group>",
                "<group name=\"Bild\">\r\n        <item uniqueID=\"header-image-height\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"350\" />\r\n        <item uniqueID=\"header-image-width\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"890\" visibility=\"None\" />\r\n        <item uniqueID=\"contentcopy-max-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"890\" visibility=\"None\" />\r\n        <item uniqueID=\"header-image-area\" name=\"Bereich\" editorType=\"System.String\" defaultValue=\"Header\" visibility=\"None\" />\r\n      \t</group>\r\n      \t<group name=\"Einstellungen\">\r\n      \t<item uniqueID=\"header-navicons\" name=\"Richtungs-Buttons\" editorType=\"Zeta.ListSelection\" defaultValue=\"true\">\r\n          <listEntries>\r\n            <entry name=\"zeigen\" value=\"true\" />\r\n            <entry name=\"verbergen\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n      \t<item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n\t\t<item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n          <listEntries>\r\n            <entry name=\"an\" value=\"true\" />\r\n            <entry name=\"aus\" value=\"false\" />\r\n          </listEntries>\r\n        </item>\r\n\t\t</group>" );

            return templateHtmlFileContent;
        }
    }
}
