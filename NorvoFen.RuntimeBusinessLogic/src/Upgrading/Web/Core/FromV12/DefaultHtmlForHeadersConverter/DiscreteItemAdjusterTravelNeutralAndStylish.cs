/*
 * Rewrites the template files of a layout so its header becomes a slideshow article driven by that
 * article's own data instead of page-level settings. Each override receives one file's text, runs
 * a fixed series of Replace calls inherited from DiscreteItemAdjusterBase, and returns the
 * rewritten text. A local counter w starts at zero in each method and is passed by reference
 * through every call in that method. The four methods must agree with each other: the
 * configuration method renames the headerimage-height setting to header-image-height and drops the
 * effect, autoplay and bigtarget settings, and the CSS and article templates are changed to use
 * the new name and to read effect, autoplay and duration from article data.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
  /// <summary>
  /// LocalLayoutDefaultHtmlAdjuster uses this class for both the Travel Neutral and the Travel
  /// Stylish layouts, so the same rewrites are applied to template files of either layout.
  /// </summary>
  internal class DiscreteItemAdjusterTravelNeutralAndStylish : DiscreteItemAdjusterBase
  {
    /// <summary>
    /// Page template: replaces how header is computed, removes the inline slider script and
    /// rewrites the header grid block. The search texts are literal, with embedded tabs and CRLF
    /// line breaks.
    /// </summary>
    protected override string ProcessOneTemplateHtmlFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
    {
      int w = 0;

      // Replaces the loop over the current page's items, which set header when an active item had
      // style Header, with one expression. That expression is true when the page's Header area has
      // an article or when the page attribute preview_show_empty_article_areas is true.
      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        "<$ dim items : set items = Context.Scope.CurrentPage.ScriptingGetPageItems( Context.Scope.Library.VersioningVersion ) : dim h : for h=0 to items.Count-1 : dim item : set item = items(h) : if item.IsActive and item.StyleName = \"Header\" then : dim header : header = true : end if : next $>",
        @"<!-- Has Article in Header -->
		<$
		dim header
		header = page_.HasArticleInArea(""Header"") or page_.IsAttributeTrue(""preview_show_empty_article_areas"")
		$>");

      // Removes the page-level slides script, which read header-autoplay, header-bigtarget and
      // header-effect. The new article markup in ProcessOneTemplateZptplFile writes its own
      // script, and the configuration method removes those three settings.
      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        "<$ if (header = true) then $><script type=\"text/javascript\">\r\n\t\t/* <![CDATA[ */\r\n\t\t$(function(){$('#slides').slides({\r\n\t\t\tpreload:true,\r\n\t\t\tpreloadImage:'../_media/loading.gif',\r\n\t\t\t<$ if (\"#text(header-autoplay)\" = \"true\") then $>play: 5000,<$ end if $>\r\n\t\t\tbigTarget:#text(header-bigtarget),\r\n\t\t\teffect:'#text(header-effect)',\r\n\t\t\tfadeSpeed:300,\r\n\t\t\trandomize:#text(header-randomize),\r\n\t\t\tpagination:#text(header-pagination),\r\n\t\t\tgeneratePagination:#text(header-pagination),\r\n\t\t\tanimationStart:function(current){$('.caption').animate({bottom:-41},100);if (window.console && console.log){console.log('animationStart on slide: ', current);};},\r\n\t\t\tanimationComplete:function(current){$('.caption').animate({bottom:0},200);if (window.console && console.log){console.log('animationComplete on slide: ', current);};},\r\n\t\t\tslidesLoaded:function(){$('.caption').animate({bottom:0},200);}\r\n\t\t});});\r\n\t\t/* ]]> */\r\n\t\t</script><$ end if $>",
        "");

      // Example: the old area-name "3 - Header" becomes area-name "Header" plus orderposition "3",
      // and valid-articlestyle widens from Header to *. The else branch that showed the inherited
      // header_image attribute as a 980-pixel image is dropped, so a page without a header article
      // renders nothing in that place.
      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        @"<$ if (header = true) then $>
					<zp:grid type=""area"">header
					<zp:param name=""cols"" value=""1"" />
					<zp:param name=""rows"" value=""0"" />
					<zp:param name=""area-name"" value=""3 - Header"" />
					<zp:param name=""grid-template"" value=""Header"" />
					<zp:param name=""valid-articlestyle"" value=""Header"" />
					</zp:grid>
					<$ else $>
					<$ if Context.Scope.CurrentPage.GetInheritedAttribute(""header_image"").Value <> """" then $><div id=""header""><img src=""#attribute(header_image)"" width=""980"" height=""#text(headerimage-height)"" alt="""" /></div><$ end if $>
					<$ end if $>",
        "<$ if (header = true) then $>\r\n        \t<zp:grid type=\"area\">header\r\n\t\t\t\t<zp:param name=\"cols\" value=\"1\" />\r\n\t\t\t\t<zp:param name=\"rows\" value=\"0\" />\r\n\t\t\t\t<zp:param name=\"area-name\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"orderposition\" value=\"3\" />\r\n\t\t\t\t<zp:param name=\"grid-template\" value=\"Header\" />\r\n\t\t\t\t<zp:param name=\"valid-articlestyle\" value=\"*\" />\r\n\t\t\t</zp:grid>\r\n\t\t<$ end if $>");

      return templateHtmlFileContent;
    }

    /// <summary>
    /// CSS files: renames headerimage-height to header-image-height to match the setting renamed in
    /// ProcessOneTemplateConfigurationFile. It also folds newsboxright and newsboxleft into one
    /// name, so rules for .newsboxright and .newsboxleft both end up under .newsbox.
    /// </summary>
    protected override string ProcessOneTemplateCssFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
    {
      int w = 0;

      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        "headerimage-height",
        "header-image-height");

      // newsboxright is replaced before newsboxleft. Neither name contains the other, so the two
      // steps do not interfere.
      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        "newsboxright",
        "newsbox");

      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        "newsboxleft",
        "newsbox");

      return templateHtmlFileContent;
    }

    /// <summary>
    /// Article template file: removes the Header area's grid definition and switches the Standard
    /// article item from style Header to SingleHeader. It then rewrites that article's slide markup
    /// so the article itself writes the container, the slides and the script.
    /// </summary>
    protected override string ProcessOneTemplateZptplFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
    {
      int w = 0;

      // This is the only call in the class that passes false as the first argument. It removes the
      // whole Header grid, whose start and end wrapped articles in #slides and .slides_container
      // with prev and next links. The new slide markup below writes those wrappers itself.
      templateHtmlFileContent = Replace(false, ref w,
          templateHtmlFileContent,
          "<grid name=\"Header\" type=\"Area\" id=\"bb94d5c8-ad9a-44ef-82a6-38a8fc4863cc\">\r\n\t\t\t  <start><![CDATA[<div id=\"slides\"><div class=\"slides_container\">]]></start>\r\n\t\t\t  <end><![CDATA[</div><a href=\"#\" class=\"prev\">‹</a><a href=\"#\" class=\"next\">›</a></div>\r\n\t\t]]></end>\r\n\t\t\t  <row1start><![CDATA[]]></row1start>\r\n\t\t\t  <row1end><![CDATA[]]></row1end>\r\n\t\t\t  <rowseparator><![CDATA[]]></rowseparator>\r\n\t\t\t  <row2start><![CDATA[]]></row2start>\r\n\t\t\t  <row2end><![CDATA[]]></row2end>\r\n\t\t\t  <columnstart><![CDATA[]]></columnstart>\r\n\t\t\t  <columnend><![CDATA[]]></columnend>\r\n\t\t\t  <columnseparator><![CDATA[]]></columnseparator>\r\n\t\t\t  <empty><![CDATA[]]></empty>\r\n\t\t\t  <description><![CDATA[]]></description>\r\n\t\t\t</grid>",
          @"");

      // Only the opening of the item tag is matched, so the item's remaining attributes and body
      // stay as they are while articlestyle Header becomes SingleHeader.
      templateHtmlFileContent = Replace(true, ref w,
          templateHtmlFileContent,
          @"<item name=""Standard"" type=""Article"" articlestyle=""Header""",
          @"<item name=""Standard"" type=""Article"" articlestyle=""SingleHeader""");

      // Replaces the single slide built from the Bild and Text fields with a loop over
      // header-count. With a count of 3, the loop reads header-title-1 to -3, header-description-1
      // to -3 and header-image-1 to -3, and looks each image up as an asset by object id. A slide
      // skips its image when the id is empty or no asset is found, and skips its caption when
      // title and description are both empty. The script is emitted only when numHeaders is above
      // 0, and key codes 37 and 39 (left and right arrow) click the prev and next links.
      templateHtmlFileContent = Replace(true, ref w,
          templateHtmlFileContent,
		  @"<div class=""slide"">
			<$ if Context.Scope.CurrentArticle.Values.GetValue(""Bild"") <> """" then $><img src=""#data(Bild)"" width=""980"" height=""#text(headerimage-height)"" alt=""#data(Bild, description)"" /><$ end if $>
			<$ if Context.Scope.CurrentArticle.Values.GetValue(""Text"") <> """" then $><div class=""caption"">#data(Text)</div><$ end if $>
		</div>",
		  @"<a id=""a#data(id)""></a>
		<div id=""slides""><div class=""slides_container"" #text(inline-editing-header-article)>
			<$
			dim numHeaders
			numHeaders = article_.GetValue(""header-count"")

			dim i
			for i = 1 to numHeaders
				dim headerTitle
				headerTitle = article_.GetValue(""header-title-"" & i)

				dim headerDescription
				headerDescription = article_.GetValue(""header-description-"" & i)

				dim headerImage
				headerImage = article_.GetValue(""header-image-"" & i)

				dim asset
				set asset = project_.GetImageAssetByObjectID(headerImage)
			$>
				<div class=""slide"">
					<$ if headerImage <> """" AND NOT isnothing(asset) then $>
						<img src=""<$=asset.GetVirtualPathRelative(""workingcopy"")$>"" width=""980"" height=""#text(header-image-height)"" alt=""<$=lib_.StripAllHtmlTags(lib_.RenderText(asset.Description))$>"" />
					<$ end if $>
					<$ if headerTitle <> """" OR headerDescription <> """" then $>
						<div class=""caption"">
							<$ if headerTitle <> """" then $><strong><$=headerTitle$></strong><$ end if $>
							<$=headerDescription$>
						</div>
					<$ end if $>
				</div>
			<$ next $>
		</div><$ if ""#text(header-navicons)"" = ""true"" then $><a href=""#"" class=""prev"">‹</a><a href=""#"" class=""next"">›</a><$ end if $></div>
		
		<$ if numHeaders > 0 then $>
			<script type=""text/javascript"" src=""../_media/slides.min.jquery.js""></script>
			<script type=""text/javascript"">
				$(function(){
					$('#slides').slides({
						preload: true,
						preloadImage: '../_media/loading.gif',
						<$ if IsTrue(""#data(autoplay)"") then $>play: #data(duration),<$ end if $>
						effect: '#data(effect)',
						fadeSpeed: 300,
						randomize:#text(header-randomize),
						pagination:#text(header-pagination),
						generatePagination:#text(header-pagination),
						animationStart:function(current){$('.caption').animate({bottom:-41},100);if (window.console && console.log){console.log('animationStart on slide: ', current);};},
						animationComplete:function(current){$('.caption').animate({bottom:0},200);if (window.console && console.log){console.log('animationComplete on slide: ', current);};},
						slidesLoaded:function(){$('.caption').animate({bottom:0},200);}
					});
					$(window).keyup(function(e){
						var key = e.which | e.keyCode;
						if(key === 37){$('a.prev').click();}
						else if(key === 39){$('a.next').click();}
					});
				});
			</script>
		<$ end if $>");

      return templateHtmlFileContent;
    }

    /// <summary>
    /// Configuration file: replaces the settings group of the header area with the new set of
    /// settings.
    /// </summary>
    protected override string ProcessOneTemplateConfigurationFile(WebProject project, string templateHtmlFileContent, ZlpFileInfo file)
    {
      int w = 0;

      // This form of the Einstellungen group has header-effect defaulting to slide and
      // header-pagination to false. In the new group, headerimage-height becomes
      // header-image-height, and header-effect, header-autoplay and header-bigtarget are removed.
      // Hidden width, area and max-image-width items and a header-navicons choice are added, and
      // pagination now defaults to true and randomize to false. The themeItemUniqueID attributes
      // are dropped throughout.
      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        @"<group name=""Einstellungen"">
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
        <item uniqueID=""header-bigtarget"" name=""Mit Klick weiter"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""true"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""header-pagination"" name=""Visualisierung"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""false"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
        <item uniqueID=""headerimage-height"" name=""Höhe"" editorType=""System.Int32"" themeItemUniqueID="""" defaultValue=""350"" />
      	</group>",
        @"<group name=""Einstellungen"">
        <item uniqueID=""header-image-height"" name=""Höhe"" editorType=""System.Int32"" defaultValue=""350"" />
        <item uniqueID=""header-image-width"" name=""Höhe"" editorType=""System.Int32"" defaultValue=""980"" visibility=""None"" />
        <item uniqueID=""header-image-area"" name=""Bereich"" editorType=""System.String"" defaultValue=""Header"" visibility=""None"" />
        <item uniqueID=""contentcopy-max-image-width"" name=""Breite"" editorType=""System.Int32"" defaultValue=""940"" visibility=""None"" />
        <item uniqueID=""header-navicons"" name=""Richtungs-Buttons"" editorType=""Zeta.ListSelection"" defaultValue=""true"">
          <listEntries>
            <entry name=""zeigen"" value=""true"" />
            <entry name=""verbergen"" value=""false"" />
          </listEntries>
        </item>
      	<item uniqueID=""header-pagination"" name=""Visualisierung"" editorType=""Zeta.ListSelection"" defaultValue=""true"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
		<item uniqueID=""header-randomize"" name=""Zufallsbild"" editorType=""Zeta.ListSelection"" defaultValue=""false"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
      	</group>");

      // This second form differs from the first only in two defaults, fade instead of slide and
      // pagination true instead of false. Both search texts map to the same new group.
      templateHtmlFileContent = Replace(true, ref w,
        templateHtmlFileContent,
        @"<group name=""Einstellungen"">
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
        <item uniqueID=""header-bigtarget"" name=""Mit Klick weiter"" editorType=""Zeta.ListSelection"" themeItemUniqueID="""" defaultValue=""true"">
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
        <item uniqueID=""headerimage-height"" name=""Höhe"" editorType=""System.Int32"" themeItemUniqueID="""" defaultValue=""350"" />
      	</group>",
        @"<group name=""Einstellungen"">
        <item uniqueID=""header-image-height"" name=""Höhe"" editorType=""System.Int32"" defaultValue=""350"" />
        <item uniqueID=""header-image-width"" name=""Höhe"" editorType=""System.Int32"" defaultValue=""980"" visibility=""None"" />
        <item uniqueID=""header-image-area"" name=""Bereich"" editorType=""System.String"" defaultValue=""Header"" visibility=""None"" />
        <item uniqueID=""contentcopy-max-image-width"" name=""Breite"" editorType=""System.Int32"" defaultValue=""940"" visibility=""None"" />
        <item uniqueID=""header-navicons"" name=""Richtungs-Buttons"" editorType=""Zeta.ListSelection"" defaultValue=""true"">
          <listEntries>
            <entry name=""zeigen"" value=""true"" />
            <entry name=""verbergen"" value=""false"" />
          </listEntries>
        </item>
      	<item uniqueID=""header-pagination"" name=""Visualisierung"" editorType=""Zeta.ListSelection"" defaultValue=""true"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
		<item uniqueID=""header-randomize"" name=""Zufallsbild"" editorType=""Zeta.ListSelection"" defaultValue=""false"">
          <listEntries>
            <entry name=""an"" value=""true"" />
            <entry name=""aus"" value=""false"" />
          </listEntries>
        </item>
      	</group>");

      return templateHtmlFileContent;
    }
  }
}
