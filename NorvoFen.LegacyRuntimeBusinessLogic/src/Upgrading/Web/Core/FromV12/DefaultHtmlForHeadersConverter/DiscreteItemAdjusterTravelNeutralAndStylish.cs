/*
 * Rewrites the template files of the Travel Neutral and Travel Stylish layouts so that the header
 * slider is built by a header article instead of a page-level grid. Each override receives one
 * file's text, runs a fixed sequence of Replace calls with literal search and replacement blocks,
 * and returns the rewritten text. The four overrides handle page HTML, CSS, zptpl definitions and
 * configuration, and their changes must agree. The setting renamed from headerimage-height to
 * header-image-height in the configuration is the name that the CSS and the new article markup
 * read. The slider script removed from the page HTML reappears inside the article template.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
    /// <summary>
    /// One class serves both layout names. It holds no fields, so each override depends only on the
    /// text it is given.
    /// </summary>
    internal class DiscreteItemAdjusterTravelNeutralAndStylish: DiscreteItemAdjusterBase
    {
        /// <summary>
        /// Rewrites a page template in three steps. It derives the header flag from article
        /// presence instead of scanning page items, drops the page-level slider script, and swaps
        /// the header grid for a simpler one.
        /// </summary>
        protected override string ProcessOneTemplateHtmlFile(
            NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject project,
            string templateHtmlFileContent, ZetaLongPaths.ZlpFileInfo file)
        {
            // A counter handed by reference to each Replace call in this method; it starts at zero
            // for every file.
            int numReplacements = 0;

            // The old block set header to true only when an active page item had the style name
            // Header. The new block sets it when the page has an article in the Header area or the
            // preview_show_empty_article_areas attribute is true. The grid replacement further
            // down still tests this same header variable, so the variable name has to stay.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
                templateHtmlFileContent,
                "<$ dim items : set items = Context.Scope.CurrentPage.ScriptingGetPageItems( Context.Scope.Library.VersioningVersion ) : dim h : for h=0 to items.Count-1 : dim item : set item = items(h) : if item.IsActive and item.StyleName = \"Header\" then : dim header : header = true : end if : next $>",
                @"<!-- Has Article in Header -->
		<$
		dim header
		header = page_.HasArticleInArea(""Header"") or page_.IsAttributeTrue(""preview_show_empty_article_areas"")
		$>");

            // Removes the slider initialisation script entirely. Its search text spells out CRLF
            // and tab characters as escapes, unlike the verbatim blocks around it.
            // ProcessOneTemplateZptplFile emits the script again inside the header article, where
            // autoplay, duration and effect come from article data rather than from theme texts.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
                templateHtmlFileContent,
                "<$ if (header = true) then $><script type=\"text/javascript\">\r\n\t\t/* <![CDATA[ */\r\n\t\t$(function(){$('#slides').slides({\r\n\t\t\tpreload:true,\r\n\t\t\tpreloadImage:'../_media/loading.gif',\r\n\t\t\t<$ if (\"#text(header-autoplay)\" = \"true\") then $>play: 5000,<$ end if $>\r\n\t\t\tbigTarget:#text(header-bigtarget),\r\n\t\t\teffect:'#text(header-effect)',\r\n\t\t\tfadeSpeed:300,\r\n\t\t\trandomize:#text(header-randomize),\r\n\t\t\tpagination:#text(header-pagination),\r\n\t\t\tgeneratePagination:#text(header-pagination),\r\n\t\t\tanimationStart:function(current){$('.caption').animate({bottom:-41},100);if (window.console && console.log){console.log('animationStart on slide: ', current);};},\r\n\t\t\tanimationComplete:function(current){$('.caption').animate({bottom:0},200);if (window.console && console.log){console.log('animationComplete on slide: ', current);};},\r\n\t\t\tslidesLoaded:function(){$('.caption').animate({bottom:0},200);}\r\n\t\t});});\r\n\t\t/* ]]> */\r\n\t\t</script><$ end if $>",
                string.Empty);

            // Replaces the header grid together with its else branch, so nothing renders when
            // header is false and the header_image fallback picture goes away. The new grid names
            // its area Header with a separate orderposition of 3 instead of the combined name 3 -
            // Header. It also accepts any article style (*) rather than only Header, which admits
            // the SingleHeader style assigned in the zptpl rewrite.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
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
                @"<$ if (header = true) then $>
        	<zp:grid type=""area"">header
				<zp:param name=""cols"" value=""1"" />
				<zp:param name=""rows"" value=""0"" />
				<zp:param name=""area-name"" value=""Header"" />
				<zp:param name=""orderposition"" value=""3"" />
				<zp:param name=""grid-template"" value=""Header"" />
				<zp:param name=""valid-articlestyle"" value=""*"" />
			</zp:grid>
		<$ end if $>");
            
            return templateHtmlFileContent;
        }
        
        /// <summary>
        /// Renames identifiers in the stylesheet text, which arrives in a parameter with an
        /// HTML-oriented name. The rename to header-image-height matches the uniqueID introduced by
        /// ProcessOneTemplateConfigurationFile and the #text(header-image-height) reference in the
        /// new article template.
        /// </summary>
        protected override string ProcessOneTemplateCssFile(
            NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject project,
            string templateHtmlFileContent, ZetaLongPaths.ZlpFileInfo file)
        {

            int numReplacements = 0;

            /* Header Image Height */
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
                templateHtmlFileContent,
                "headerimage-height",
                "header-image-height");
            
            // Both news box variants collapse to one name. For example, .newsboxright and
            // .newsboxleft both become .newsbox, so rules written separately for each now target
            // the same class.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
                templateHtmlFileContent,
                "newsboxright",
                "newsbox");
                
            // Neither output contains the other call's search text, so swapping this call with the
            // previous one gives the same result.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
                templateHtmlFileContent,
                "newsboxleft",
                "newsbox");
            
            return templateHtmlFileContent;
        }
        
        /// <summary>
        /// Rewrites the layout's zptpl definitions so that one header article produces the whole
        /// slider, including its outer containers.
        /// </summary>
        protected override string ProcessOneTemplateZptplFile(
            NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject project,
            string templateHtmlFileContent, ZetaLongPaths.ZlpFileInfo file)
        {
            int numReplacements = 0;
            
            // Deletes the Header area grid definition, matched together with its fixed id. Its
            // start and end wrappers (div#slides, div.slides_container and the prev/next links)
            // are written directly into the article markup by the third replacement below, so the
            // wrapper is emitted once, by the article.
            templateHtmlFileContent = Replace(
                false,
                ref numReplacements,
                templateHtmlFileContent,
                @"<grid name=""Header"" type=""Area"" id=""bb94d5c8-ad9a-44ef-82a6-38a8fc4863cc"">
			  <start><![CDATA[<div id=""slides""><div class=""slides_container"">]]></start>
			  <end><![CDATA[</div><a href=""#"" class=""prev"">‹</a><a href=""#"" class=""next"">›</a></div>
		]]></end>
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
            
            // Switches the Standard header article from the Header style to SingleHeader. The
            // replacement grid in the page HTML accepts any style, so the article can still be
            // placed in the Header area.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
                templateHtmlFileContent,
                "<item name=\"Standard\" type=\"Article\" articlestyle=\"Header\"",
                "<item name=\"Standard\" type=\"Article\" articlestyle=\"SingleHeader\"");
            
            // Replaces the single-image slide with a loop over numbered values: header-count gives
            // N, and slide i reads header-title-i, header-description-i and header-image-i,
            // resolving the image with project_.GetImageAssetByObjectID. With a header-count of 2,
            // for example, two div.slide blocks are emitted. A slide shows an image only when
            // header-image-i is non-empty and the asset resolves, and a caption only when the
            // title or description is non-empty. The script include and slider setup appear only
            // when numHeaders is above zero, and key codes 37 and 39 click the prev and next
            // links.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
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
        /// Replaces the header settings group. The two calls target variants of the old group that
        /// differ only in defaults: one has effect slide with pagination false, the other effect
        /// fade with pagination true. Both map to the same new group.
        /// </summary>
        protected override string ProcessOneTemplateConfigurationFile(
            NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.WebProject project,
            string templateHtmlFileContent, ZetaLongPaths.ZlpFileInfo file)
        {
            int numReplacements = 0;
            
            // The new group drops the effect and autoplay settings, whose values the new article
            // template reads from article data, and drops bigtarget. It renames headerimage-height
            // to header-image-height, keeping 350, and adds hidden settings for width 980
            // (matching the article image width), area Header and a content copy maximum width of
            // 940. It also adds header-navicons, which the article template tests before emitting
            // the prev and next links, and makes pagination default to true and randomize to
            // false.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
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


            // Second variant of the old group. Its new text is identical to the previous call's,
            // so a file holding either variant ends up with the same settings.
            templateHtmlFileContent = Replace(
                true,
                ref numReplacements,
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
