/*
 * Resolves which page template file a web page uses and turns that file's JSON descriptor into a
 * PageTemplateInfo with a name, image, page style and ordered areas. A page's own template file,
 * then its project folder's, then a configured default name become a file pattern that is matched
 * in the layout's page templates folder. The file matches and the finished infos are cached in the
 * project context's memory cache when one is reachable. Each template's descriptor is the
 * same-named .json file beside it, and a same-named .json in the global shared templates folder
 * fills in areas and styles it leaves out. Areas may name another area instead of giving a style,
 * and these names are resolved only after every area has been read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.ParagraphsAndColumns;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files
{
    /// <summary>
    /// Stateless; the only state it shares between calls is the project context's memory cache,
    /// reached through each call's page or project.
    /// </summary>
    public static class PageTemplateFileManager
    {
        /// <summary>
        /// Returns the files in the layout's page templates folder that match filePattern. With no
        /// project nothing is cached. A null layout throws before any lookup.
        /// </summary>
        private static FileInfo[] getTemplateFilePaths(Layout layout, WebProject? project, string filePattern)
        {
            if (layout == null)
            {
                throw new ZpRuntimeBusinessLogicException(Resources.Str_TemplateProjectsManager_NoTemplateInTheProject);
            }

            // The key combines the method name, the folder and the pattern, so each pattern in
            // each layout folder gets its own entry.
            var key = MemCacheHelper.MakeKey(nameof(getTemplateFilePaths),
                layout.PageTemplatesFolderPath, filePattern);
            if (project?.Context?.CachingEnvironment?.MemCacheManager?.GetData(key, null) is FileInfo[] cachedFileInfos)
            {
                // A cached array is used only if it is non-empty and its first file still exists
                // on disk. An empty cached array, or one whose first file was deleted, causes a
                // fresh folder scan.
                if (cachedFileInfos.Length > 0 && cachedFileInfos[0].FullName.SafeFileExists())
                {
                    return cachedFileInfos;
                }
            }

            var folderPath = layout.PageTemplatesFolderPath;
            // A missing folder yields an empty array instead of an exception, and that empty array
            // is cached like any other result.
            var fileInfos = folderPath.Exists ? folderPath.SafeGetFiles(filePattern) : [];

            project?.Context?.CachingEnvironment?.MemCacheManager?.SetData(key, fileInfos);
            return fileInfos;
        }

        /// <summary>
        /// With no page, the default name comes from the layout configuration's
        /// "defaultPageTemplate" attribute, whose name is compared case-insensitively. With a page,
        /// it comes from the page's inherited attribute of that name. A missing or empty value
        /// falls back to "default".
        /// </summary>
        private static string getDefaultPageTemplateName(Layout layout, WebPage? page)
        {
            var defaultPageTemplateName = page == null
                ? layout?.Configuration.Attributes.FirstOrDefault(a => a.Name.EqualsNoCase("defaultPageTemplate"))?.Value
                : page.GetInheritedAttributeValue("defaultPageTemplate");
            if (string.IsNullOrEmpty(defaultPageTemplateName))
            {
                defaultPageTemplateName = "default";
            }

            return defaultPageTemplateName;
        }

        /// <summary>
        /// Picks the template file in this order: the page's TemplateFile, then its project
        /// folder's TemplateFile, then the default template name. Only the first match of the
        /// resulting pattern is returned. A null layout throws, either here or inside
        /// getTemplateFilePaths.
        /// </summary>
        public static FileInfo GetPageTemplateFilePath(WebPage? page, Layout? layout)
        {
            var fn = page == null ? string.Empty : page.TemplateFile;
            if (string.IsNullOrEmpty(fn))
            {
                if (page is { } p)
                {
                    // The project folder is consulted only when the page has no template file of
                    // its own.
                    var projectFolder = p.ProjectFolder;
                    if (!EmptyHelper.IsNullOrEmpty(projectFolder))
                        fn = projectFolder?.TemplateFile ?? string.Empty;
                }
            }

            string fileName;
            if (string.IsNullOrEmpty(fn))
            {
                if (layout == null)
                {
                    throw new ZpRuntimeBusinessLogicException(Resources.Str_TemplateProjectsManager_NoTemplateInTheProject);
                }

                // For example, an empty page template with no defaultPageTemplate attribute
                // becomes the pattern "default.*".
                fileName = checkAddWildcard(getDefaultPageTemplateName(layout, page));
            }
            else
            {
                fileName = checkAddWildcard(fn);
            }

            // The page's project supplies the cache, so a null page or project means a direct
            // folder scan every time.
            var templateFiles = getTemplateFilePaths(layout, page?.WebProject, fileName);
            if(templateFiles.Length > 0)
            {
                return templateFiles[0];
            }

            // searchFor holds the fallback pattern only so that the exception can report it. It
            // stays null when no fallback was tried.
            string? searchFor = null;
            if(page != null)
            {
                // The fallback to the default template happens only when the project options allow
                // it. If the page already used the default pattern, this repeats the same search.
                if (page.WebProject?.Context?.Options.AllowFallbackToDefaultTemplate == true)
                {
                    var defaultSearchFor = checkAddWildcard(getDefaultPageTemplateName(layout, page));
                    searchFor = defaultSearchFor;
                    var filesDefault = getTemplateFilePaths(layout, page.WebProject, defaultSearchFor);
                    if (filesDefault.Length > 0)
                    {
                        return filesDefault[0];
                    }
                }
            }
            // Every path that finds no file ends here.
            return throwException();


            // Throws with diagnostic data. The last entry re-scans the folder with checkGetFiles,
            // bypassing the cache, so it can differ from what the cached lookup returned.
            FileInfo throwException()
            {
                var ex = new ZpRuntimeBusinessLogicException(string.Format(Resources.Str_TemplateProjectsManager_TemplateFileNotFound, fileName))
                {
                    Data =
                    {
                        ["Template file name"] = fn,
                        ["Layout page templates folder path"] = layout?.PageTemplatesFolderPath.FullName,
                        ["Searched for file pattern"] = fileName,
                        ["Searched for file pattern (alternative)"] = searchFor,
                        ["Really does folder exist"] = ZspSafeFileOperations.SafeDirectoryExists(layout?.PageTemplatesFolderPath.FullName),
                        ["Really does pattern exist"] = checkGetFiles(layout?.PageTemplatesFolderPath, fileName).Length > 0
                    }
                };
                throw ex;
            }
        }

        /// <summary>
        /// Reads the folder directly without caching. Refresh reloads the folder's attributes so
        /// that Exists reflects the disk now, not an earlier snapshot. A null folder, a missing
        /// folder or an empty pattern gives an empty array.
        /// </summary>
        private static FileInfo[] checkGetFiles(DirectoryInfo? folderPath, string filePattern)
        {
            folderPath?.Refresh();
            if (folderPath == null || !folderPath.Exists || string.IsNullOrEmpty(filePattern))
            {
                return [];
            }

            return folderPath.GetFiles(filePattern);
        }

        /// <summary>
        /// Turns a template name into a file pattern: "" becomes "*", "blog" becomes "blog.*", and
        /// "blog.html" stays as it is. Anything that Path.GetExtension sees as an extension, such
        /// as "my.page", is left unchanged.
        /// </summary>
        private static string checkAddWildcard(string fn)
        {
            if (string.IsNullOrEmpty(fn))
            {
                return fn + "*";
            }

            if (!string.IsNullOrEmpty(Path.GetExtension(fn)))
            {
                return fn;
            }

            return fn + ".*";
        }

        /// <summary>
        /// Cached wrapper around getPageTemplateInfo for one page. The key holds the page ID, the
        /// settings layout's folder name and the method name.
        /// </summary>
        public static PageTemplateInfo GetPageTemplateInfo(WebPage? page)
        {
            var key = MemCacheHelper.MakeKey(page?.ID, page?.WebProject.SettingsLayout.LayoutFolderName,
                nameof(PageTemplateFileManager) + "." + nameof(GetPageTemplateInfo));
            // A null result is stored as well, but the type test rejects it on the next call, so
            // that case is computed again every time.
            if (page?.WebProject?.Context?.CachingEnvironment
                    ?.MemCacheManager?.GetData(key, null) is PageTemplateInfo cachedPageTemplateInfo)
            {
                return cachedPageTemplateInfo;
            }

            var result = getPageTemplateInfo(page, page?.WebProject?.GetLayout());
            page?.WebProject.Context?.CachingEnvironment?.MemCacheManager?.SetData(key, result);
            return result;
        }

        /// <summary>
        /// Builds infos for every template in the project's layout and caches the array under the
        /// project's base folder path.
        /// </summary>
        public static IList<PageTemplateInfo> GetPageTemplateInfos(WebProject project)
        {
            var key = MemCacheHelper.MakeKey(nameof(GetPageTemplateInfos), project.BaseFolderPath?.FullName);
            if (project.Context?.CachingEnvironment?.MemCacheManager?.GetData(key, null) is IList<PageTemplateInfo> cachedPageTemplateInfos)
            {
                return cachedPageTemplateInfos;
            }

            // "*.*" lists every file in the folder. Files whose extension ends with ".json" are
            // dropped because they are the descriptors, not templates.
            var pti = getTemplateFilePaths(project.GetLayout(), project, "*.*")
                .Where(f => !f.Extension.EndsWith(".json")).ToArray()
                .Select<FileInfo, PageTemplateInfo>(f => doGetPageTemplateInfo(project.Context, f))
                .ToArray();
            // Null entries are filtered out before the array is cached, so a cache hit returns the
            // same filtered array.
            var result = pti.Where(x => x != null).Select(x => x!).ToArray();
            project.Context?.CachingEnvironment?.MemCacheManager?.SetData(key, result);
            return result;
        }

        /// <summary>
        /// Same listing as the cached overload but without a project, so neither the file list nor
        /// the result is cached, and null entries stay in the array.
        /// </summary>
        public static PageTemplateInfo[] GetPageTemplateInfos(WebProjectContext context, Layout layout)
        {
            return getTemplateFilePaths(layout, null, "*.*")
                .Where(f => !f.Extension.EndsWith(".json")).ToArray()
                .Select<FileInfo, PageTemplateInfo>(f => doGetPageTemplateInfo(context, f)).ToArray();
        }

        /// <summary>
        /// Resolves the page's template file and then reads its descriptor. Missing files surface
        /// as the exception from GetPageTemplateFilePath.
        /// </summary>
        private static PageTemplateInfo? getPageTemplateInfo(WebPage? page, Layout? layout)
        {
            var templateFilePath = GetPageTemplateFilePath(page, layout);

            var result = getAreaInfosFromTemplateFile(page?.WebProject?.Context, templateFilePath);
            return result;
        }
        
        private static PageTemplateInfo? getAreaInfosFromTemplateFile(WebProjectContext? context,
            FileInfo templateFilePath)
        {
            var result = doGetPageTemplateInfo(context, templateFilePath);
            return result;
        }

        /// <summary>
        /// Returns the global shared page-templates folder, or null when there is no context or no
        /// global folder environment.
        /// </summary>
        private static DirectoryInfo? coreGetSharedTemplateFolderPath(WebProjectContext? context)
        {
            if (context == null)
            {
                return null;
            }

            var globalFolderEnvironment = context.GlobalFolderEnvironment;
            if (globalFolderEnvironment == null)
            {
                return null;
            }

            // Shared descriptors live under the global layouts folder at _shared\templates\pages.
            // They are looked up by template file name only, so every layout shares them.
            var defFolder =
                globalFolderEnvironment.FolderStorageManager.GlobalLayoutsFolder.CombineDirectory(@"_shared\templates\pages");
            return defFolder;
        }

        /// <summary>
        /// Reads the shared descriptor, if present, and then the local descriptor. Builds the info
        /// inside the local JsonReadProtector callback and returns whatever that callback assigned
        /// to result.
        /// </summary>
        private static PageTemplateInfo? doGetPageTemplateInfo(WebProjectContext? context, FileInfo templateFilePath)
        {
            // For example, the template "landing.html" looks for "landing.json" in the shared
            // folder.
            var sharedJsonFilePath = coreGetSharedTemplateFolderPath(context).CombineFile(templateFilePath.Name)
                .ChangeExtension(".json");
            var sharedJson = sharedJsonFilePath?.Exists == true ? sharedJsonFilePath.ReadAllText(Encoding.UTF8) : string.Empty;
            var sharedJ = string.IsNullOrEmpty(sharedJson)
                ? null
                : JsonReadProtector.Protect(sharedJsonFilePath, sharedJson, () => JObject.Parse(sharedJson));

            // The local descriptor is the template's own path with the extension changed to .json,
            // so "landing.html" pairs with "landing.json" in the same folder.
            var jsonFilePath = templateFilePath.ChangeExtension(".json").CheckExists();
            string json = jsonFilePath.ReadAllText(Encoding.UTF8);
            PageTemplateInfo? result = null;
            JsonReadProtector.Protect(jsonFilePath, json, () =>
            {
                var j = JObject.Parse(json);
                result = new PageTemplateInfo
                {
                    Name = j["name"].GetString(),
                    Image = j["image"].GetString(),
                    FolderPath = templateFilePath.Directory?.FullName,
                    FileName = templateFilePath.Name,
                    PageStyle = mergeStyle(loadPageStyle(j, jsonFilePath?.FullName), loadPageStyle(sharedJ, jsonFilePath?.FullName))
                };
                // With no "name" in the JSON, the name comes from the file name without its
                // extension, passed through MakeCamelCase.
                if (string.IsNullOrEmpty(result.Name))
                {
                    result.Name = templateFilePath.NameWithoutExtension()?.MakeCamelCase();
                }

                var pageTemplateContainerInfos = new List<PageTemplateAreaInfo>();
                // These three maps hold areas whose style was given as a string naming another
                // area. The value is the referenced area's name, resolved after the loop.
                var containerStyleReferences = new Dictionary<PageTemplateAreaInfo, string>(); // container, area name
                var paragraphStyleReferences = new Dictionary<PageTemplateAreaInfo, string>(); // container, area name
                var paragraphColumnStyleReferences = new Dictionary<PageTemplateAreaInfo, string>(); // container, area name
                // The areas are taken whole from the local file when it has an "areas" array,
                // otherwise whole from the shared file. Area lists from the two files are never
                // merged.
                var areas = (JArray) j["areas"] ?? (JArray) sharedJ?["areas"];
                if (areas != null)
                {
                    // OrderPosition follows array order from 0: the third area gets 2.
                    var areaCounter = 0;
                    foreach (var jt in areas)
                    {
                        var j1 = (JObject) jt;
                        // "cols" defaults to 1 and "allowRssFeedsFromArticles" defaults to true.
                        // Each style loader may return null and set its out value to a referenced
                        // area name.
                        var pageTemplateContainerInfo = new PageTemplateAreaInfo
                            {
                                MaxColumns = j1.Property("cols").GetInt32(1),
                                Name = j1.Property("name").GetString(),
                                UIName = j1.Property("uiName").GetString(),
                                AllowRssFeedFromArticles =
                                    j1.Property("allowRssFeedsFromArticles").GetBoolean(true),
                                OrderPosition = areaCounter++,
                                ContainerStyle = loadContainerStyle(sharedJ, j1, jsonFilePath?.FullName,
                                    sharedJsonFilePath?.FullName, out var containerValue),
                                ParagraphStyle = loadParagraphStyle(sharedJ, j1, jsonFilePath?.FullName,
                                    sharedJsonFilePath?.FullName, out var paragraphValue),
                                ParagraphColumnStyle = loadParagraphColumnStyle(sharedJ, j1, jsonFilePath?.FullName,
                                    sharedJsonFilePath?.FullName, out var paragraphColumnValue)
                            };
                        var validArticleStyles = new List<string>();

                        // A missing "validWidgets" allows every article style through the single
                        // entry "*". An empty array allows none, and non-string entries are
                        // dropped.
                        if (j1.Property("validWidgets") == null)
                        {
                            validArticleStyles.Add("*");
                        }
                        else
                        {
                            var validWebWidgetNames1 = (JArray) j1.Property("validWidgets").Value;
                            validArticleStyles.AddRange(validWebWidgetNames1.Select(jv => jv.Value<string>())
                                .Where(x => x != null)
                                .Select(x=>x!));
                        }

                        pageTemplateContainerInfo.ValidArticleStyles = validArticleStyles.ToArray();
                        pageTemplateContainerInfos.Add(pageTemplateContainerInfo);

                        // Only areas that named another area are recorded here. Areas with an
                        // inline style or no style are not.
                        if (!string.IsNullOrEmpty(paragraphValue))
                            paragraphStyleReferences.Add(pageTemplateContainerInfo, paragraphValue);

                        if (!string.IsNullOrEmpty(containerValue))
                            containerStyleReferences.Add(pageTemplateContainerInfo, containerValue);

                        if (!string.IsNullOrEmpty(paragraphColumnValue))
                            paragraphColumnStyleReferences.Add(pageTemplateContainerInfo, paragraphColumnValue);
                    }
                }

                // References are resolved only after all areas have been read, so an area may
                // refer to one declared later. Names are compared case-insensitively, and the
                // first area with a matching name wins.
                foreach (var pair in containerStyleReferences)
                {
                    var ctc = pageTemplateContainerInfos.FirstOrDefault(ai => ai.Name.EqualsNoCase(pair.Value));
                    if (ctc == null)
                        throw new ZpRuntimeBusinessLogicException($@"Keinen Container „{pair.Value}“ gefunden.");
                    // The target must have an inline style of its own. A reference to an area that
                    // itself holds a reference, or has no style, throws, so chains of references
                    // are not followed.
                    if (ctc.ContainerStyle == null)
                        throw new ZpRuntimeBusinessLogicException($@"Referenz auf leeren Container „{pair.Value}“.");
                    // The referring area receives the same style instance as the target, not a
                    // copy.
                    pair.Key.ContainerStyle = ctc.ContainerStyle;
                }

                // Same resolution for paragraph styles. It runs after the container references, so
                // a failure here comes after any container-style error would have been raised.
                foreach (var pair in paragraphStyleReferences)
                {
                    var ctc = pageTemplateContainerInfos.FirstOrDefault(ai => ai.Name.EqualsNoCase(pair.Value));
                    if (ctc == null)
                        throw new ZpRuntimeBusinessLogicException($@"Keinen Bereich „{pair.Value}“ gefunden.");
                    if (ctc.ParagraphStyle == null)
                        throw new ZpRuntimeBusinessLogicException($@"Referenz auf leeren Bereich „{pair.Value}“.");
                    pair.Key.ParagraphStyle = ctc.ParagraphStyle;
                }

                // Same resolution for paragraph column styles.
                foreach (var pair in paragraphColumnStyleReferences)
                {
                    var ctc = pageTemplateContainerInfos.FirstOrDefault(ai => ai.Name.EqualsNoCase(pair.Value));
                    if (ctc == null)
                        throw new ZpRuntimeBusinessLogicException($@"Keinen Bereich „{pair.Value}“ gefunden.");
                    if (ctc.ParagraphColumnStyle == null)
                        throw new ZpRuntimeBusinessLogicException($@"Referenz auf leeren Bereich „{pair.Value}“.");
                    pair.Key.ParagraphColumnStyle = ctc.ParagraphColumnStyle;
                }

                result.AreaInfos = pageTemplateContainerInfos.ToArray();
            });

            return result;
        }
        
        /// <summary>
        /// Combines two styles and does its merging on a clone. Both null gives null, and one null
        /// gives a clone of the other. Otherwise, the clone of the local style gets any dynamic
        /// settings and field definitions from the global style that it lacks. Fields are matched
        /// by name, case-insensitively, and local entries win.
        /// </summary>
        private static WebPageStyle? mergeStyle(WebPageStyle? localStyle, WebPageStyle? globalStyle)
        {
            if (localStyle == null)
            {
                return globalStyle?.Clone();
            }

            if (globalStyle == null)
            {
                return localStyle.Clone();
            }

            var result = localStyle.Clone();
            result.DynamicSettings.MergeMissingEntriesIntoMyselfFromOther(globalStyle.DynamicSettings);
            result.RealFieldDefinitions.MergeMissingEntriesIntoMyselfFromOther(globalStyle.RealFieldDefinitions,
                (x, y) => x.Name.EqualsNoCase(y.Name));
            return result;
        }

        /// <summary>
        /// Reads the "style" object. A "style" given as a string yields null, the same as having no
        /// style.
        /// </summary>
        private static WebPageStyle? loadPageStyle(IDictionary<string, JToken>? j, string? loadedFromJsonFilePath)
        {
            var element = j?["style"];
            if (element != null)
            {
                if (element is JValue jv)
                {
                    var path = jv.ToString();
                    return null;
                }

                var result = new WebPageStyle();
                var jo = element;
                var t2 = jo["settings"];
                if (t2 != null) StyleSettingsLoader.Load(t2, result.DynamicSettings);
                var j1t = jo["fields"];
                result.RealFieldDefinitions.AddRange(FieldDefinitionLoader.LoadFields(j1t, result));
                result.LoadedFromJsonFolderPath = loadedFromJsonFilePath;
                return result;
            }

            return null;
        }

        /// <summary>
        /// Takes "containerStyle" from the local area, or from the shared descriptor's area of the
        /// same name. For an object it builds the style. For a string it returns null and reports
        /// the string as refAreaName. With neither, both are null.
        /// </summary>
        private static WebContainerStyle? loadContainerStyle(JObject? sharedJ, JObject j, string? loadedFromJsonFilePath,
            string? loadedFromSharedJsonFilePath, out string? refAreaName)
        {
            var element = j["containerStyle"];
            // The shared value is used only when the local area has no entry at all. A local entry
            // is never merged with the shared one.
            if (element == null && sharedJ != null)
            {
                var name = j.Property("name").GetString();
                // The JSONPath filter compares names exactly, unlike the case-insensitive
                // reference lookup. Newtonsoft's SelectToken throws if more than one shared area
                // matches. A shared string value fails the JObject test and is ignored.
                if (sharedJ.SelectToken($"$.areas[?(@.name == '{NorvoFenJsonHelper.EscapeForJsonPath(name)}')].containerStyle") is JObject o)
                {
                    element = o;
                    loadedFromJsonFilePath = loadedFromSharedJsonFilePath;
                }
            }

            if (element != null)
            {
                // A string value is the name of another area whose container style should be
                // reused.
                if (element is JValue jv)
                {
                    var path = jv.ToString();
                    refAreaName = path;
                    return null;
                }

                var result = new WebContainerStyle();
                var jo = element;
                var t2 = jo["settings"];
                if (t2 != null) StyleSettingsLoader.Load(t2, result.DynamicSettings);
                var j1t = jo["fields"];
                result.RealFieldDefinitions.AddRange(FieldDefinitionLoader.LoadFields(j1t, result));
                result.LoadedFromJsonFolderPath = loadedFromJsonFilePath;
                refAreaName = null;
                return result;
            }

            refAreaName = null;
            return null;
        }

        /// <summary>
        /// Same lookup as loadContainerStyle, applied to "paragraphStyle". When the object comes
        /// from the shared file, it records the shared descriptor path as its source.
        /// </summary>
        private static WebParagraphStyle? loadParagraphStyle(JObject? sharedJ, JObject j, string? loadedFromJsonFilePath,
            string? loadedFromSharedJsonFilePath, out string? refAreaName)
        {
            var element = j["paragraphStyle"];
            if (element == null && sharedJ != null)
            {
                var name = j.Property("name").GetString();
                if (sharedJ.SelectToken($"$.areas[?(@.name == '{NorvoFenJsonHelper.EscapeForJsonPath(name)}')].paragraphStyle") is JObject o)
                {
                    element = o;
                    loadedFromJsonFilePath = loadedFromSharedJsonFilePath;
                }
            }

            if (element != null)
            {
                if (element is JValue jv)
                {
                    var path = jv.ToString();
                    refAreaName = path;
                    return null;
                }

                var result = new WebParagraphStyle();
                var jo = element;
                var t2 = jo["settings"];
                if (t2 != null) StyleSettingsLoader.Load(t2, result.DynamicSettings);
                var j1t = jo["fields"];
                result.RealFieldDefinitions.AddRange(FieldDefinitionLoader.LoadFields(j1t, result));
                result.LoadedFromJsonFolderPath = loadedFromJsonFilePath;
                refAreaName = null;
                return result;
            }

            refAreaName = null;
            return null;
        }

        /// <summary>
        /// Same lookup as loadContainerStyle, applied to "paragraphColumnStyle". A string value
        /// again becomes refAreaName with a null style.
        /// </summary>
        private static WebParagraphColumnStyle? loadParagraphColumnStyle(JObject? sharedJ, JObject j,
            string? loadedFromJsonFilePath, string? loadedFromSharedJsonFilePath, out string? refAreaName)
        {
            var element = j["paragraphColumnStyle"];
            if (element == null && sharedJ != null)
            {
                var name = j.Property("name").GetString();
                if (sharedJ.SelectToken($"$.areas[?(@.name == '{NorvoFenJsonHelper.EscapeForJsonPath(name)}')].paragraphColumnStyle") is JObject o)
                {
                    element = o;
                    loadedFromJsonFilePath = loadedFromSharedJsonFilePath;
                }
            }

            if (element != null)
            {
                if (element is JValue jv)
                {
                    var path = jv.ToString();
                    refAreaName = path;
                    return null;
                }

                var result = new WebParagraphColumnStyle();
                var jo = element;
                var t2 = jo["settings"];
                if (t2 != null) StyleSettingsLoader.Load(t2, result.DynamicSettings);
                var j1t = jo["fields"];
                result.RealFieldDefinitions.AddRange(FieldDefinitionLoader.LoadFields(j1t, result));
                result.LoadedFromJsonFolderPath = loadedFromJsonFilePath;
                refAreaName = null;
                return result;
            }

            refAreaName = null;
            return null;
        }
    }
}
