/*
 * Rewrites the files of a template project in place so that older template markup and server-side
 * script syntax fit the current runtime. Each public step runs one set of regular-expression or
 * literal replacements over the text of a file. A file is written back only when its text actually
 * changed, so a step can run on a project that needs no change without rewriting its files. Most
 * steps go through IterateTemplateHtmlFiles, which feeds each markup file in the templates folder
 * through a string-to-string callback. ReplaceScriptSyntax also covers the project XML file and
 * every file in that folder. The static content functions work on text alone, while the file-level
 * check also needs the host for its jQuery step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10
{
    /// <summary>
    /// Holds the host and the template project so the instance steps can reach the templates folder
    /// and the project XML path; the static members need neither.
    /// </summary>
    internal sealed class TemplateProjectUpgradeHelper
    {
        /// <summary>
        /// Receives the whole text of one file and returns its new text; returning a string equal
        /// to the input means the file is not written.
        /// </summary>
        internal delegate string ProcessHtmlFileDelegate( string fileContent );
        /// <summary>
        /// Read only by the jQuery step, which builds its updater from it.
        /// </summary>
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly TemplateProject _templateProject;

        public TemplateProjectUpgradeHelper( IRuntimeBusinessLogicHost host, TemplateProject templateProject )
        {
            _host = host;
            _templateProject = templateProject;
        }

        /// <summary>
        /// Does nothing when the templates folder is missing. Each matched file is read with its
        /// detected encoding, but a changed file is written back as UTF-8 with the writer's
        /// charset-change option set, so the original encoding is not kept.
        /// </summary>
        internal static void IterateTemplateHtmlFiles( TemplateProject templateProject, ProcessHtmlFileDelegate processHtmlFile )
        {
            if ( templateProject.Settings.TemplatesFolder.Exists == true )
            {
                IEnumerable<ZlpFileInfo> htmlFiles = getFilesWithWildcards( templateProject.Settings.TemplatesFolder, "*.html", "*.htm", "*.php", "*.aspx", "*.asp" );
                foreach( ZlpFileInfo htmlFile in htmlFiles )
                {
                    Encoding encoding;
                    string htmlContent = UnicodeString.ReadTextFile( htmlFile, out encoding );
                    string newHtmlContent = processHtmlFile( htmlContent );
                    if ( newHtmlContent != htmlContent )
                    {
                        UnicodeString.WriteTextFile( htmlFile, newHtmlContent, Encoding.UTF8, true, UnicodeString.HtmlCharSetChange.Change );
                    }
                }
            }
        }

        /// <summary>
        /// Collects the files for each pattern in turn and keeps a file only if no file already
        /// kept has the same full path, compared case-insensitively. A file matched by more than
        /// one pattern therefore appears once, in the order it was first found. The duplicate check
        /// scans the whole list for every file.
        /// </summary>
        private static IEnumerable<ZlpFileInfo> getFilesWithWildcards( ZlpDirectoryInfo folderPath, params string[] wildcards )
        {
            var returnValue = new List<ZlpFileInfo>();
            foreach ( var wildcard in wildcards )
            {
                var files = folderPath.GetFiles( wildcard );
                foreach ( var file in files )
                {
                    if ( returnValue.FindIndex( ( x => string.Compare( x.FullName, file.FullName, StringComparison.InvariantCultureIgnoreCase ) == 0 ) ) < 0 )
                    {
                        returnValue.Add( file );
                    }
                }
            }
            return returnValue.ToArray();
        }

        /// <summary>
        /// Unlike the HTML steps, this covers the project XML file first and then every file in the
        /// templates folder whatever its extension. Each file goes through the string overload
        /// below, and changed files are written as UTF-8.
        /// </summary>
        internal void ReplaceScriptSyntax()
        {
            var filesToProcess = new List<ZlpFileInfo>
                {
                    new ZlpFileInfo( _templateProject.XmlFilePath )
                };
            if ( _templateProject.Settings.TemplatesFolder.Exists == true )
            {
                filesToProcess.AddRange( _templateProject.Settings.TemplatesFolder.GetFiles() );
            }
            foreach( ZlpFileInfo htmlFile in filesToProcess )
            {
                Encoding encoding;
                string htmlContent = UnicodeString.ReadTextFile( htmlFile, out encoding );
                string newHtmlContent = ReplaceScriptSyntax( htmlContent );
                if ( newHtmlContent != htmlContent )
                {
                    UnicodeString.WriteTextFile( htmlFile, newHtmlContent, Encoding.UTF8, true, UnicodeString.HtmlCharSetChange.Change );
                }
            }
        }

        /// <summary>
        /// The rules apply in the order written, and later rules see the output of earlier ones, so
        /// member renames such as Values( to Values.GetValue( and DynSettings to DynamicSettings
        /// run before the prefixing rules. Each prefixing rule needs one non-dot character before
        /// the name and writes it back as $1, so a name that already follows a dot is not prefixed
        /// again. Example: "x = page.PageItems" becomes "x = page.ScriptingGetPageItems(
        /// Library.VersioningVersion )", and the Library rule then turns the argument into
        /// "Context.Scope.Library.VersioningVersion".
        /// </summary>
        internal static string ReplaceScriptSyntax(string content)
        {
            // Null and empty text are returned unchanged, so Regex.Replace never receives null.
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }
            //ändra ALLA .values till .Values.GetValue XXX \.Values ==> .Values.GetValue
            content = Regex.Replace(content, @"\bCurrentArticle\.Values\s*\(", "CurrentArticle.Values.GetValue(", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //ändra ALLA .values till .Values.GetValue XXX \.Values ==> .Values.GetValue
            content = Regex.Replace(content, @"\bCurrentDatabaseItem\.Values\s*\(", "CurrentDatabaseItem.Values.GetValue(", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //CurrentWeb.Attributes.Item ==ger==> CurrentWeb.Attributes.GetItem
            content = Regex.Replace(content, @"\bCurrentWeb\.Attributes\.Item\s*\(", "CurrentWeb.Attributes.GetItem(", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //page.PageItems XXX page.ScriptingGetPageItems( Library.VersioningVersion )
            content = Regex.Replace(content, @"page\.PageItems\b", "page.ScriptingGetPageItems( Library.VersioningVersion )", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //.Position XXX .OrderPosition
            content = Regex.Replace(content, @"\.Position\b", ".OrderPosition", RegexOptions.Singleline);

            //page.GetPageItems(Library.VersioningVersion) XXX page.ScriptingGetPageItems( Library.VersioningVersion )
            content = Regex.Replace(content, @"page\.GetPageItems\(\s*Library\.VersioningVersion\s*\)", "page.ScriptingGetPageItems( Library.VersioningVersion )", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.PumpMessages XXX Library.CheckAsyncStopProcessing
            content = Regex.Replace(content, @"\bLibrary.PumpMessages\b", "Library.CheckAsyncStopProcessing", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //DynSettings XXX DynamicSettings
            content = Regex.Replace(content, @"\bDynSettings\b", "DynamicSettings", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //DynamicSettings.Item XXX DynamicSettings.GetValue
            content = Regex.Replace(content, @"\bDynamicSettings\.Item\s*\(", "DynamicSettings.GetValue(", RegexOptions.IgnoreCase | RegexOptions.Singleline);


            //Library XXX Context.Scope.Library
            content = Regex.Replace(content, @"([^.])\bLibrary\b", "$1Context.Scope.Library", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //\bCurrentWeb\b XXX Context.Scope.CurrentWebProject
            content = Regex.Replace(content, @"([^.])\bCurrentWeb\b", "$1Context.Scope.CurrentWebProject", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //\bCurrentWebProject\b XXX Context.Scope.CurrentWebProject
            content = Regex.Replace(content, @"([^.])\bCurrentWebProject\b", "$1Context.Scope.CurrentWebProject", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentGrid XXX Context.Scope.CurrentGrid
            content = Regex.Replace(content, @"([^.])\bCurrentGrid\b", "$1Context.Scope.CurrentGrid", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentPageItem XXX Context.Scope.CurrentPageItem
            content = Regex.Replace(content, @"([^.])\bCurrentPageItem\b", "$1Context.Scope.CurrentPageItem", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentArticle XXX Context.Scope.CurrentArticle
            content = Regex.Replace(content, @"([^.])\bCurrentArticle\b", "$1Context.Scope.CurrentArticle", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentDatabase XXX Context.Scope.CurrentDatabase
            content = Regex.Replace(content, @"([^.])\bCurrentDatabase\b", "$1Context.Scope.CurrentDatabase", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentPage XXX Context.Scope.CurrentPage
            content = Regex.Replace(content, @"([^.])\bCurrentPage\b", "$1Context.Scope.CurrentPage", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentItem XXX Context.Scope.CurrentPage
            content = Regex.Replace(content, @"([^.])\bCurrentItem\b", "$1Context.Scope.CurrentPage", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentProjectFolder XXX Context.Scope.CurrentProjectFolder
            content = Regex.Replace(content, @"([^.])\bCurrentProjectFolder\b", "$1Context.Scope.CurrentProjectFolder", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentTemplate XXX Context.Scope.CurrentTemplate
            content = Regex.Replace(content, @"([^.])\bCurrentTemplate\b", "$1Context.Scope.CurrentTemplate", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.CurrentDatabaseItem XXX Context.Scope.CurrentDatabaseItem
            content = Regex.Replace(content, @"([^.])\bCurrentDatabaseItem\b", "$1Context.Scope.CurrentDatabaseItem", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //GetImageAssetDescriptionByUniqueID XXX Context.Scope.CurrentWebProject.AssetManager.GetImageAssetDescriptionByUniqueID
            content = Regex.Replace(content, @"([^.])\bGetImageAssetDescriptionByUniqueID\b", "$1Context.Scope.CurrentWebProject.AssetManager.GetImageAssetDescriptionByUniqueID", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //GetImageAssetDescriptionByID XXX Context.Scope.CurrentWebProject.AssetManager.GetImageAssetDescriptionByID
            content = Regex.Replace(content, @"([^.])\bGetImageAssetDescriptionByID\b", "$1Context.Scope.CurrentWebProject.AssetManager.GetImageAssetDescriptionByID", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //GetPathPartFolderPath XXX Context.Scope.CurrentWebProject.GetPathFromFullFilePath
            content = Regex.Replace(content, @"([^.])\bGetPathPartFolderPath\b", "$1Context.Scope.CurrentWebProject.GetPathFromFullFilePath", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.LTrimEx XXX Context.Scope.Library.LTrimEx
            content = Regex.Replace(content, @"([^.])\bLTrimEx\b", "$1Context.Scope.Library.LTrimEx", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.ReplaceNbsp XXX Context.Scope.Library.ReplaceNbsp
            content = Regex.Replace(content, @"([^.])\bReplaceNbsp\b", "$1Context.Scope.Library.ReplaceNbsp", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            //Library.StripHtml XXX Context.Scope.Library.StripAllHtmlTags
            content = Regex.Replace(content, @"([^.])\bStripHtml\b", "$1Context.Scope.Library.StripAllHtmlTags", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Example of the chain: " CurrentWeb.Attributes.Item(1)" first becomes "
            // CurrentWeb.Attributes.GetItem(1)" and then "
            // Context.Scope.CurrentWebProject.Attributes.GetItem(1)". The later CurrentWebProject
            // rule leaves it alone because that name now follows a dot.
            return content;
        }

        /// <summary>
        /// Replaces each title element, whatever it contains, with one that renders the current
        /// page's name or title with HTML tags stripped. With Singleline a title may span lines,
        /// and the lazy match stops at the first closing tag.
        /// </summary>
        public void ReplaceTitleTag()
        {
            IterateTemplateHtmlFiles( _templateProject, fileContent =>
            {
                string newFileContent = Regex.Replace( fileContent, "<title.*?</title>", @"<title><$=Context.Scope.Library.StripAllHtmlTags(Scope.Library.RenderText(Context.Scope.CurrentPage.NameOrTitle))$></title>",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline );
                return newFileContent;
            } );
        }

        /// <summary>
        /// Puts a single content-language meta tag right after the opening head tag and the
        /// whitespace after it, with its value taken from the meta_contentlanguage attribute.
        /// </summary>
        public void ChangeMetaContentLanguage()
        {
            IterateTemplateHtmlFiles( _templateProject, fileContent =>
            {
                // Removes every existing content-language meta tag, with quoted or unquoted
                // attribute value, so that repeated runs do not pile up copies next to the
                // inserted one.
                fileContent = Regex.Replace( fileContent, @"<meta[^>]+?http-equiv\s*=\s*[""']{0,1}content-language[""']{0,1}.*?>", @"", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                // The head pattern matches only the head element itself, not "<header" elements.
                fileContent = Regex.Replace( fileContent, @"(<head\b.*?>\s*)", @"$1<meta http-equiv=""content-language"" content=""#attribute(meta_contentlanguage)"" />", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                return fileContent;
            } );
        }

        public void ChangeMetaDescription()
        {
            IterateTemplateHtmlFiles( _templateProject, fileContent =>
            {
                // This pattern matches only description tags whose content attribute comes after
                // the name attribute.
                fileContent = Regex.Replace( fileContent, @"<meta[^>]+?name\s*=\s*[""']{0,1}description[""']{0,1}.*?content\s*=\s*[""'].*?\s*[""'][^>]*>", @"", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                // The inserted tag's content is the current page's description, rendered and then
                // HTML-encoded when the page is produced.
                fileContent = Regex.Replace( fileContent, @"(<head\b.*?>\s*)", @"$1<meta name=""description"" content=""<$= Scope.Library.HtmlEncode(Scope.Library.RenderText(Context.Scope.CurrentPage.Description)) $>"" />", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                return fileContent;
            } );
        }

        /// <summary>
        /// Same removal and insertion as the description step, but for the page's SEO keywords.
        /// </summary>
        public void ChangeMetaKeywords()
        {
            IterateTemplateHtmlFiles( _templateProject, fileContent =>
            {
		fileContent = Regex.Replace( fileContent, @"<meta[^>]+?name\s*=\s*[""']{0,1}keywords[""']{0,1}.*?content\s*=\s*[""'].*?\s*[""'][^>]*>", @"", RegexOptions.IgnoreCase | RegexOptions.Singleline );
		fileContent = Regex.Replace( fileContent, @"(<head\b.*?>\s*)", @"$1<meta name=""keywords"" content=""<$= Scope.Library.HtmlEncode(Scope.Library.RenderText(Context.Scope.CurrentPage.SeoKeywords)) $>"" />", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                return fileContent;
            } );
        }

        /// <summary>
        /// Removes robots meta tags whatever attributes follow the name, then inserts one whose
        /// value comes from the meta_robots attribute.
        /// </summary>
        public void ChangeMetaRobots()
        {
            IterateTemplateHtmlFiles( _templateProject, fileContent =>
            {
                fileContent = Regex.Replace( fileContent, @"<meta[^>]+?name\s*=\s*[""']{0,1}robots[""']{0,1}.*?>", @"", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                fileContent = Regex.Replace( fileContent, @"(<head\b.*?>\s*)", @"$1<meta name=""robots"" content=""#attribute(meta_robots)"" />", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                return fileContent;
            } );
        }

        /// <summary>
        /// Moves the google_analytics marker to just before the closing head tag. Every existing
        /// marker is removed first, then one is inserted per closing head tag. Because $1 includes
        /// the whitespace before &lt;/head, the marker lands in front of that whitespace.
        /// </summary>
        public void ChangeGoogleAnalytics()
        {
            IterateTemplateHtmlFiles( _templateProject, fileContent =>
            {
                fileContent = fileContent.Replace( "#attribute(google_analytics)", "" );
                fileContent = Regex.Replace( fileContent, @"(\s*</head.*?>)", @"#attribute(google_analytics)$1", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                return fileContent;
            } );
            // Runs as a second pass over the files and anchors on the marker placed above. Example
            // result: "#attribute(mobile_script)#attribute(google_analytics)" followed by the
            // original whitespace and </head>.
            changeMobileScript();
        }
        
        /// <summary>
        /// Works like the analytics step, but places footer_script before the closing body tag.
        /// Removing old markers first keeps reruns from adding copies.
        /// </summary>
        public void ChangeFooterScript()
        {
            IterateTemplateHtmlFiles(_templateProject, fileContent =>
            {
                fileContent = fileContent.Replace("#attribute(footer_script)", "");
                fileContent = Regex.Replace(fileContent, @"(\s*</body.*?>)", @"#attribute(footer_script)$1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return fileContent;
            });
        }
        
        public void RenameNewsArea()
        {
            IterateTemplateHtmlFiles(_templateProject, fileContent =>
            {
                // A case-sensitive literal replacement that includes the double quotes, so only
                // the exact quoted value "3 - News" is renamed.
                fileContent = fileContent.Replace("\"3 - News\"", "\"News\"");
                return fileContent;
            });
        }

        /// <summary>
        /// Relies on the google_analytics marker inserted by ChangeGoogleAnalytics. In a file
        /// without that marker, existing mobile_script markers are removed and none is added.
        /// </summary>
        private void changeMobileScript()
        {
            IterateTemplateHtmlFiles( _templateProject, fileContent =>
            {
                fileContent = fileContent.Replace( "#attribute(mobile_script)", "" );
                fileContent = Regex.Replace( fileContent, @"(\s*#attribute\(google_analytics\))", @"#attribute(mobile_script)$1", RegexOptions.IgnoreCase | RegexOptions.Singleline );
                return fileContent;
            } );
        }

        /// <summary>
        /// Text-only form of the file check: it applies the widget script insertion and the article
        /// style rewrite, but not the jQuery step, which needs the host.
        /// </summary>
        public static string CheckInsertAndModifyV10TemplateFileContent( string text )
        {
            string newText = checkInsertAndModifyV10TemplateContent01( text );
            newText = checkInsertAndModifyV10TemplateContent02( newText );
            return newText;
        }
        
        /// <summary>
        /// A null or missing file is ignored. The three steps run in order on the text, and the
        /// result is written back in the encoding the file was read with, unlike the folder
        /// iteration, which writes UTF-8.
        /// </summary>
        public void CheckInsertAndModifyV10TemplateFile( ZlpFileInfo filePath )
        {
            if( filePath != null && filePath.Exists == true )
            {
                Encoding encoding;
                string text = UnicodeString.ReadTextFile( filePath, out encoding );
                string newText = checkInsertAndModifyV10TemplateContent01( text );
                newText = checkInsertAndModifyV10TemplateContent02( newText );
            	newText = checkInsertAndModifyV10TemplateContent03(newText);
                if( text != newText )
                {
                	UnicodeString.WriteTextFile( filePath, newText, encoding, true, UnicodeString.HtmlCharSetChange.Change );
                }	
            }
        }

        /// <summary>
        /// Builds a new updater from the host on each call; JQueryTemplateUpdater decides what
        /// changes in the text.
        /// </summary>
        private string checkInsertAndModifyV10TemplateContent03( string content )
        {
            var jQueryUpdater = new JQueryTemplateUpdater(_host);
            content = jQueryUpdater.UpdateJQueryReference(content);
            return content;
        }

        /// <summary>
        /// Resets any valid-articlestyle parameter whose value has two or more characters, none of
        /// them a double quote, to the wildcard "*". A value of "*" or of any single character is
        /// left as is, so an upgraded file stays unchanged on later runs. Example: value="news"
        /// becomes value="*".
        /// </summary>
        private static string checkInsertAndModifyV10TemplateContent02( string content )
        {
            if( string.IsNullOrEmpty( content ) == true )
            {
                return content;
            }

            // det fanns en artikelmall som hette articlestyle. Värdet hamnade i wrarartikelstyles.
            content = Regex.Replace(content, @"<zp:param\s+name=""valid-articlestyle""\s+value=""[^""]{2,}""\s*/>", @"<zp:param name=""valid-articlestyle"" value=""*"" />", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        
            return content;
        }

        /// <summary>
        /// Adds the widget script reference only once: if the text mentions zp-widgets.js anywhere,
        /// in any letter case, nothing is changed.
        /// </summary>
        private static string checkInsertAndModifyV10TemplateContent01( string content )
        {
            if( string.IsNullOrEmpty( content ) == true )
            {
                return content;
            }
            if( content.IndexOf( "zp-widgets.js", StringComparison.InvariantCultureIgnoreCase ) < 0 )
            {
                // Text without a closing head tag is returned unchanged.
                int endIndex = content.IndexOf( "</head", StringComparison.InvariantCultureIgnoreCase );
                if( endIndex >= 0 )
                {
				
                    // The script tag and a newline go immediately before the first </head, making
                    // the script the last thing inside the head.
                    string newContent = content.Insert( endIndex, "<script type=\"text/javascript\" src=\"#page(path_to_root)media/Scripting/ServerSideScripting/js/zp-widgets.js\"></script>" + Environment.NewLine );
                    return newContent;
                }
                else
                {
                    return content;
                }
            }
            else
            {
                return content;
            }
        }
    }
}
