/*
 * Upgrades one template's files by rewriting their text. Each override takes a file's content,
 * runs it through a fixed series of search-and-replace calls to the inherited Replace helper, and
 * returns the rewritten text. On the page side, the loop that looked for active Header items
 * becomes a single area check, the inline slides script goes away, and the header area becomes a
 * plain grid. The header article itself then renders numbered slides and emits its own script. The
 * CSS and configuration passes rename the image-height key and replace the settings group to
 * match.
 */
using System;

using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.UpgradeSpecific;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Upgrading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    /// <summary>
    /// Header slider adjuster. Its four overrides each handle one kind of template file, and
    /// together they convert the page, style, article-template and configuration text so that they
    /// refer to the same new keys, such as header-image-height and header-navicons.
    /// </summary>
    class DiscreteItemAdjusterInfoBlueAndGreen : DiscreteItemAdjusterBase
    {


		/// <summary>
		/// Rewrites a page template's HTML. It applies three replacements in sequence, each working
		/// on the output of the one before, and returns the final text. Every search text is an
		/// exact literal block, so a template whose block differs in any character keeps that block
		/// unchanged.
		/// </summary>
		protected override string ProcessOneTemplateHtmlFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
        {
            // Local counter passed by reference to every Replace call in this method. It starts at
            // zero on each call, so counts never carry over from one file to the next.
            int numberOfSubstitutions = 0;

			// Replaces the script that looped over all page items and set header to true when any
			// active item had style Header. The new script sets header from whether the Header
			// area has an article, or whether the preview_show_empty_article_areas attribute is
			// true. Both versions define the header variable, which the `<$ if (header = true)
			// then $>` blocks matched in the next two steps still rely on.
			templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
				templateHtmlFileContent,
				@"<$ dim items : set items = Context.Scope.CurrentPage.ScriptingGetPageItems( Context.Scope.Library.VersioningVersion ) : dim h : for h=0 to items.Count-1 : dim item : set item = items(h) : if item.IsActive and item.StyleName = ""Header"" then : dim header : header = true : end if : next $>",
				@"<!-- Has Article in Header -->
		<$
		dim header
		header = page_.HasArticleInArea(""Header"") or page_.IsAttributeTrue(""preview_show_empty_article_areas"")
		$>");

			// Deletes the inline slides initialisation script that was guarded by the header flag,
			// leaving nothing in its place. The header article template rewritten in
			// ProcessOneTemplateZptplFile emits its own script, so the page no longer needs one.
			templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
				templateHtmlFileContent,
				@"<$ if (header = true) then $><script type=""text/javascript"">
		$(function(){$('#slides').slides({
			preload:true,
			preloadImage:'../_media/loading.gif',
			<$ if (""#text(header-autoplay)"" = ""true"") then $>play: 5000,<$ end if $>
			bigTarget:#text(header-bigtarget),
			effect:'#text(header-effect)',
			fadeSpeed:300,
			randomize:#text(header-randomize),
			pagination:#text(header-pagination),
			generatePagination:#text(header-pagination)
		});});
		</script><$ end if $>",
					string.Empty);

	        // The search text spells out CRLF breaks and tab indentation character by character.
	        // The replacement keeps only the true branch: the grid's area-name changes from "3 -
	        // Header" to "Header", a separate orderposition of 3 is added, and valid-articlestyle
	        // widens from Header to *. The old else branch is dropped, including its fallback
	        // header built from the inherited header_text, header_title and header_image page
	        // attributes.
	        templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
		        templateHtmlFileContent,
		        "<$ if (header = true) then $>\r\n" +
				"\t\t<zp:grid type=\"area\">header\r\n" +
				"\t\t<zp:param name=\"cols\" value=\"1\" />\r\n" +
				"\t\t<zp:param name=\"rows\" value=\"0\" />\r\n" +
				"\t\t<zp:param name=\"area-name\" value=\"3 - Header\" />\r\n" +
				"\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n" +
				"\t\t<zp:param name=\"valid-articlestyle\" value=\"Header\" />\r\n" +
				"\t\t</zp:grid>\r\n" +
				"\t\t<$ else $>\r\n" +
				"\t\t\t<$ if (Context.Scope.CurrentPage.GetInheritedAttribute(\"header_text\").Value <> \"\") or (Context.Scope.CurrentPage.GetInheritedAttribute(\"header_title\").Value <> \"\") or (Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\") then $><div id=\"header\"><div class=\"slide\">\r\n" +
				"\t\t\t\t<div class=\"text\"<$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\" then $> style=\"width:580px\"<$ end if $>><$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_title\").Value <> \"\" then $><span>#attribute(header_title)</span><$ end if $>#attribute(header_text)</div>\r\n" +
				"\t\t\t\t<$ if Context.Scope.CurrentPage.GetInheritedAttribute(\"header_image\").Value <> \"\" then $><div class=\"image\"><img src=\"#attribute(header_image)\" width=\"295\" height=\"#text(headerimage-height)\" alt=\"#attribute(header_title)\" /></div><div class=\"shadow\">&nbsp;</div><$ end if $><div class=\"clearx\"></div>\r\n" +
				"\t\t\t</div></div><$ end if $>\r\n" +
				"\t\t<$ end if $>",
				"<$ if (header = true) then $>\r\n        \t<zp:grid type=\"area\">header\r\n\t\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t\t\t<zp:param name=\"area-name\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"orderposition\" value=\"3\" />\r\n\t\t\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"valid-articlestyle\" value=\"*\" />\r\n\t\t\t</zp:grid>\r\n\t\t<$ end if $>");

		    // Returns the text after all three steps. A step whose search text was not found
		    // leaves the text as it was.
		    return templateHtmlFileContent;
        }

		/// <summary>
		/// Rewrites a template CSS file. The parameter carries the CSS text even though it shares
		/// the HTML method's parameter name.
		/// </summary>
		protected override string ProcessOneTemplateCssFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
		{
			int numberOfSubstitutions = 0;

			// Renames the text key headerimage-height to header-image-height wherever it occurs.
			// This matches the hidden header-image-height item that the configuration pass adds.
			// Because this is a substring replacement, any longer token that contains
			// headerimage-height is rewritten as well.
			templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
				templateHtmlFileContent,
				"headerimage-height",
				"header-image-height");

			return templateHtmlFileContent;
		}

        /// <summary>
        /// Rewrites the article-template (zptpl) file in three steps. First it removes the old
        /// Header area grid, then it renames the Standard article's style, and finally it replaces
        /// the static slide markup with a loop over numbered header fields.
        /// </summary>
        protected override string ProcessOneTemplateZptplFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
        {
	        int numberOfSubstitutions = 0;

	        // Removes the Header area grid definition, whose start and end fragments wrapped the
	        // area in the slides container and the prev/next links. The rewritten article markup
	        // below supplies that container and those links itself. This is the only Replace call
	        // in the class whose first argument is false.
	        templateHtmlFileContent = Replace(false, ref numberOfSubstitutions,
				templateHtmlFileContent,
				@"<grid name=""Header"" type=""Area"" id=""52f76d3d-583c-4ff7-9fd4-348ebfb0a983"">
		  <start><![CDATA[<div id=""slides""><div class=""slides_container"">]]></start>
		  <end><![CDATA[</div><a href=""#"" class=""prev"">‹</a><a href=""#"" class=""next"">›</a></div>]]></end>
		  <row1start><![CDATA[]]></row1start>
		  <row1end><![CDATA[]]></row1end>
		  <rowseparator><![CDATA[]]></rowseparator>
		  <row2start><![CDATA[]]></row2start>
		  <row2end><![CDATA[]]></row2end>
		  <columnstart><![CDATA[]]></columnstart>
		  <columnend><![CDATA[]]></columnend>
		  <columnseparator><![CDATA[]]></columnseparator>
		  <empty><![CDATA[]]></empty>
		  <description><![CDATA[]]></description>
		</grid>",
						string.Empty);

					// Switches the Standard article item from style Header to SingleHeader. The
					// search text ends with the attribute's closing quote, so an item with
					// articlestyle="Header" matches, while articlestyle="Headers" does not.
					templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
						templateHtmlFileContent,
						@"<item name=""Standard"" type=""Article"" articlestyle=""Header""",
						@"<item name=""Standard"" type=""Article"" articlestyle=""SingleHeader""");

				// Replaces one static slide, built from the current article's name, Text and Bild
				// values, with an anchor, the slides container and a loop from 1 to header-count.
				// For example, a header-count of 2 renders two slide divs from header-title-1,
				// header-description-1 and header-image-1, then from the matching -2 fields. Each
				// image ID is looked up as an asset, and the image block appears only when the ID
				// is non-empty and an asset was found.
				templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
						templateHtmlFileContent,
						"<div class=\"slide\">\r\n" +
						"\t\t\t<div class=\"text\"<$ if Context.Scope.CurrentArticle.Values.GetValue(\"Bild\") <> \"\" then $> style=\"width:580px\"<$ end if $>><$ if Context.Scope.CurrentArticle.Name <> \"\" then $><span>#data(name)</span><$ end if $>#data(Text)</div>\r\n" +
						"\t\t\t<$ if Context.Scope.CurrentArticle.Values.GetValue(\"Bild\") <> \"\" then $><div class=\"image\"><img src=\"#data(Bild)\" width=\"295\" height=\"#text(headerimage-height)\" alt=\"#data(Bild, description)\" /></div><div class=\"shadow\">&nbsp;</div><$ end if $><div class=\"clearx\"></div>\r\n" +
						"\t\t</div>",
						"<a id=\"a#data(id)\"></a>\r\n" +
						"        <div id=\"slides\"><div class=\"slides_container\" #text(inline-editing-header-article)>\r\n" +
						"\t\t\t<$\r\n" +
						"\t\t\tdim numHeaders\r\n" +
						"\t\t\tnumHeaders = article_.GetValue(\"header-count\")\r\n" +
						"\r\n" +
						"\t\t\tdim i\r\n" +
						"\t\t\tfor i = 1 to numHeaders\r\n" +
						"\t\t\t\tdim headerTitle\r\n" +
						"\t\t\t\theaderTitle = article_.GetValue(\"header-title-\" & i)\r\n" +
						"\r\n" +
						"\t\t\t\tdim headerDescription\r\n" +
						"\t\t\t\theaderDescription = article_.GetValue(\"header-description-\" & i)\r\n" +
						"\r\n" +
						"\t\t\t\tdim headerImage\r\n" +
						"\t\t\t\theaderImage = article_.GetValue(\"header-image-\" & i)\r\n" +
						"\r\n" +
						"\t\t\t\tdim asset\r\n" +
						"\t\t\t\tset asset = project_.GetImageAssetByObjectID(headerImage)\r\n" +
						"\t\t\t$>\r\n" +
						"\t\t\t\t<div class=\"slide\">\r\n" +
						"\t\t\t\t\t<$ if headerTitle <> \"\" OR headerDescription <> \"\" then $>\r\n" +
						"\t\t\t\t\t\t<div class=\"text\"<$ if headerImage <> \"\" then $> style=\"width:580px\"<$ end if $>>\r\n" +
						"\t\t\t\t\t\t\t<$ if headerTitle <> \"\" then $>\r\n" +
						"\t\t\t\t\t\t\t\t<span><$=headerTitle$></span>\r\n" +
						"\t\t\t\t\t\t\t<$ end if $>\r\n" +
						"\t\t\t\t\t\t\t<$=headerDescription$>\r\n" +
						"\t\t\t\t\t\t</div>\r\n" +
						"\t\t\t\t\t<$ end if $>\r\n" +
						"\t\t\t\t\t<$ if headerImage <> \"\" AND NOT isnothing(asset) then $>\r\n" +
						"\t\t\t\t\t\t<div class=\"image\">\r\n" +
						"\t\t\t\t\t\t\t<img src=\"<$=asset.GetVirtualPathRelative(\"workingcopy\")$>\" width=\"295\" height=\"#text(header-image-height)\" alt=\"<$=lib_.StripAllHtmlTags(lib_.RenderText(asset.Description))$>\" />\r\n" +
						"\t\t\t\t\t\t</div>\r\n" +
						"\t\t\t\t\t\t<div class=\"shadow\">&nbsp;</div>\t\t\t\r\n" +
						"\t\t\t\t\t<$ end if $>\r\n" +
						"\t\t\t\t\t<div class=\"clearx\"></div>\r\n" +
						"\t\t\t\t</div>\r\n" +
						"\t\t\t<$ next $>\r\n" +
						"\t\t</div><$ if \"#text(header-navicons)\" = \"true\" then $><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a><$ end if $></div>\r\n" +
						"\t\t\r\n" +
						"\t\t<$ if numHeaders > 0 then $>\r\n" +
						"\t\t\t<script type=\"text/javascript\" src=\"../_media/slides.min.jquery.js\"></script>\r\n" +
						"\t\t\t<script type=\"text/javascript\">\r\n" +
						"\t\t\t\t$(function(){\r\n" +
						"\t\t\t\t\t$('#slides').slides({\r\n" +
						"\t\t\t\t\t\tpreload: true,\r\n" +
						"\t\t\t\t\t\tpreloadImage: '../_media/loading.gif',\r\n" +
						"\t\t\t\t\t\t<$ if IsTrue(\"#data(autoplay)\") then $>play: #data(duration),<$ end if $>\r\n" +
						"\t\t\t\t\t\teffect: '#data(effect)',\r\n" +
						"\t\t\t\t\t\tfadeSpeed: 300,\r\n" +
						"\t\t\t\t\t\trandomize:#text(header-randomize),\r\n" +
						"\t\t\t\t\t\tpagination:#text(header-pagination),\r\n" +
						"\t\t\t\t\t\tgeneratePagination:#text(header-pagination)\r\n" +
						"\t\t\t\t\t});\r\n" +
						"\t\t\t\t\t$(window).keyup(function(e){\r\n" +
						"\t\t\t\t\t\tvar key = e.which | e.keyCode;\r\n" +
						"\t\t\t\t\t\tif(key === 37){$('a.prev').click();}\r\n" +
						"\t\t\t\t\t\telse if(key === 39){$('a.next').click();}\r\n" +
						"\t\t\t\t\t});\r\n" +
						"\t\t\t\t});\r\n" +
						"\t\t\t</script>\r\n" +
						"\t\t<$ end if $>");
				

			// The replacement sets the text block's width to 580px only when that slide has an
			// image. It shows prev/next links only when header-navicons is "true" and includes the
			// script only when numHeaders is above zero, so a header-count of 0 renders an empty
			// container with no script. Autoplay timing and the effect now come from the article's
			// autoplay, duration and effect data. The keyup handler maps key codes 37 and 39, the
			// left and right arrows, to clicks on the prev and next links.
			return templateHtmlFileContent;
		}

		/// <summary>
		/// Rewrites the template configuration file by replacing its Einstellungen settings group.
		/// Two variants of the old group are searched for, and both are rewritten to the same new
		/// group.
		/// </summary>
		protected override string ProcessOneTemplateConfigurationFile(WebProject project, string templateHtmlFileContent,
			ZlpFileInfo file)
		{
			// Local substitution counter for this file only, reset to zero on each call.
			int numberOfSubstitutions = 0;

			// Handles the old group whose header-effect default is fade. The new group drops
			// header-effect, header-autoplay and header-bigtarget, removes the themeItemUniqueID
			// attributes, and lowers the pagination and randomize defaults to false. It adds a
			// visible header-navicons switch and hidden items: an image height derived from
			// @headerimage-height, an image width of 295, an image area of Header, and a maximum
			// content image width of 920.
			templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
				templateHtmlFileContent,
				@"<group name=""Einstellungen"">
        <item uniqueID=""header-height"" name=""Höhe"" editorType=""System.Int32"" themeItemUniqueID="""" defaultValue=""220"" />
        <item uniqueID=""header-effect"" name=""Effekt"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""fade"">
          <listEntries>
            <entry name=""Einblenden"" value=""fade"" />
            <entry name=""Sliden"" value=""slide"" />
          </listEntries>
        </item>
        <item uniqueID=""header-autoplay"" name=""Autoplay"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""false"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""header-randomize"" name=""Zufallsbild"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""true"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""header-bigtarget"" name=""Mit Klick weiter"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""false"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""header-pagination"" name=""Visualisierung"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""true"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
      	</group>",
				"<group name=\"Einstellungen\">\r\n" +
				"        <item uniqueID=\"header-height\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"220\" />\r\n" +
				"        <item uniqueID=\"header-image-height\" name=\"Höhe\" editorType=\"System.Int32\" formula=\"@headerimage-height\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"header-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"295\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"header-image-area\" name=\"Bereich\" editorType=\"System.String\" defaultValue=\"Header\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"contentcopy-max-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"920\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"header-navicons\" name=\"Richtungs-Buttons\" editorType=\"Zeta.ListSelection\" defaultValue=\"true\">\r\n" +
				"          <listEntries>\r\n" +
				"            <entry name=\"zeigen\" value=\"true\" />\r\n" +
				"            <entry name=\"verbergen\" value=\"false\" />\r\n" +
				"          </listEntries>\r\n" +
				"        </item>\r\n" +
				"      \t<item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n" +
				"          <listEntries>\r\n" +
				"            <entry name=\"an\" value=\"true\" />\r\n" +
				"            <entry name=\"aus\" value=\"false\" />\r\n" +
				"          </listEntries>\r\n" +
				"        </item>\r\n" +
				"\t\t<item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n" +
				"          <listEntries>\r\n" +
				"            <entry name=\"an\" value=\"true\" />\r\n" +
				"            <entry name=\"aus\" value=\"false\" />\r\n" +
				"          </listEntries>\r\n" +
				"        </item>\r\n" +
				"      \t</group>");

			// The search text differs from the previous one only in the header-effect default,
			// slide instead of fade, and the replacement is identical. A file matching either
			// variant therefore ends up with the same group. After the first replacement the text
			// no longer contains header-effect, so this search cannot match it again.
			templateHtmlFileContent = Replace(true, ref numberOfSubstitutions,
				templateHtmlFileContent,
				@"<group name=""Einstellungen"">
        <item uniqueID=""header-height"" name=""Höhe"" editorType=""System.Int32"" themeItemUniqueID="""" defaultValue=""220"" />
        <item uniqueID=""header-effect"" name=""Effekt"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""slide"">
          <listEntries>
            <entry name=""Einblenden"" value=""fade"" />
            <entry name=""Sliden"" value=""slide"" />
          </listEntries>
        </item>
        <item uniqueID=""header-autoplay"" name=""Autoplay"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""false"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""header-randomize"" name=""Zufallsbild"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""true"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""header-bigtarget"" name=""Mit Klick weiter"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""false"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""header-pagination"" name=""Visualisierung"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""true"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
      	</group>",
				"<group name=\"Einstellungen\">\r\n" +
				"        <item uniqueID=\"header-height\" name=\"Höhe\" editorType=\"System.Int32\" defaultValue=\"220\" />\r\n" +
				"        <item uniqueID=\"header-image-height\" name=\"Höhe\" editorType=\"System.Int32\" formula=\"@headerimage-height\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"header-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"295\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"header-image-area\" name=\"Bereich\" editorType=\"System.String\" defaultValue=\"Header\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"contentcopy-max-image-width\" name=\"Breite\" editorType=\"System.Int32\" defaultValue=\"920\" visibility=\"None\" />\r\n" +
				"        <item uniqueID=\"header-navicons\" name=\"Richtungs-Buttons\" editorType=\"Zeta.ListSelection\" defaultValue=\"true\">\r\n" +
				"          <listEntries>\r\n" +
				"            <entry name=\"zeigen\" value=\"true\" />\r\n" +
				"            <entry name=\"verbergen\" value=\"false\" />\r\n" +
				"          </listEntries>\r\n" +
				"        </item>\r\n" +
				"      \t<item uniqueID=\"header-pagination\" name=\"Visualisierung\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n" +
				"          <listEntries>\r\n" +
				"            <entry name=\"an\" value=\"true\" />\r\n" +
				"            <entry name=\"aus\" value=\"false\" />\r\n" +
				"          </listEntries>\r\n" +
				"        </item>\r\n" +
				"\t\t<item uniqueID=\"header-randomize\" name=\"Zufallsbild\" editorType=\"Zeta.ListSelection\" defaultValue=\"false\">\r\n" +
				"          <listEntries>\r\n" +
				"            <entry name=\"an\" value=\"true\" />\r\n" +
				"            <entry name=\"aus\" value=\"false\" />\r\n" +
				"          </listEntries>\r\n" +
				"        </item>\r\n" +
				"      \t</group>");

			// Returns the configuration text. It is unchanged when neither group variant was
			// present.
			return templateHtmlFileContent;
		}
	}
}
