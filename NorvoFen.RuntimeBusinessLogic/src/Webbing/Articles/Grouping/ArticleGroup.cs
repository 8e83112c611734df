/*
 * Loads an article group from a JSON settings file, an optional PNG with the same base name, and a
 * content.xml in the same folder, then serves typed settings and page content to callers.
 * LoadFromJsonFile records the file path and scope first, because the parse, the Name fallback and
 * every folder-based path (content.xml, media, assets) are derived from it. ReloadContent fills
 * the paragraph, asset, attribute and logo models separately and needs that path. Settings stay as
 * strings in one dictionary and each property converts its key on every read, with defaults from
 * WebArticleStyleJsonDefaults. CopyFrom builds a new settings dictionary and refills the attribute
 * list, but shares the image bytes and model arrays by reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LicensingV13;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Attributes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Grouping.ExportImport;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Grouping
{
    public class ArticleGroup : IOnPageInsertable
    {
        /// <summary>
        /// Holds the JSON "settings" entries; cleared on each JSON load and replaced by a new
        /// dictionary in CopyFrom.
        /// </summary>
        private StringStringDictionary _dynamicSettings = new StringStringDictionary();
        /// <summary>
        /// Readonly, so the same list instance lives for the object's lifetime; CopyFrom and
        /// LoadFromJson clear and refill it in place.
        /// </summary>
        readonly List<WebAttribute> _attributes = new List<WebAttribute>();
        /// <summary>
        /// Bytes of the PNG beside the JSON file, or null when there is none.
        /// </summary>
        private byte[] _imageBytes;

        public ArticleGroup Clone()
        {
            return new ArticleGroup().CopyFrom(this);
        }

        public ArticleGroup CopyFrom(ArticleGroup source)
        {
            // Guards self-copy: with source == this, _attributes.Clear() would empty the list
            // before AddRange read from it, losing all attributes.
            if (source != this)
            {
                var asArticleStyle = source;
                // A null source leaves this instance unchanged and still returns it.
                if (asArticleStyle != null)
                {
                    _dynamicSettings = new StringStringDictionary(asArticleStyle._dynamicSettings);
                    // Array reference copy: the clone and the source share the same image bytes
                    // and, below, the same model arrays.
                    _imageBytes = asArticleStyle._imageBytes;
                    LoadedFromJsonFilePath = asArticleStyle.LoadedFromJsonFilePath;
                    LoadedFromScope = asArticleStyle.LoadedFromScope;

                    Name = asArticleStyle.Name;
                    ContentParagraphs = asArticleStyle.ContentParagraphs;
                    FileAssets = asArticleStyle.FileAssets;
                    ImageAssets = asArticleStyle.ImageAssets;
                    AssetCategories = asArticleStyle.AssetCategories;
                    PageAttributes = asArticleStyle.PageAttributes;
                    LayoutLogo = asArticleStyle.LayoutLogo;

                    _attributes.Clear();
                    _attributes.AddRange(asArticleStyle._attributes);
                }
            }
            return this;
        }

        /// <summary>
        /// Directory of the loaded JSON file, or null if nothing was loaded; ReloadContent and the
        /// asset loaders resolve their paths from it.
        /// </summary>
        public string LoadedFromJsonFolderPath
        {
            get
            {
                if (!String.IsNullOrEmpty(LoadedFromJsonFilePath))
                    return ZlpPathHelper.GetDirectoryPathNameFromFilePath(LoadedFromJsonFilePath);
                else
                    return null;
            }
        }

        public string LoadedFromJsonFilePath { get; private set; }
        public FolderScope LoadedFromScope { get; set; }

        public void LoadFromJsonFile(string jsonFilePath, FolderScope scope)
        {
            // Set before parsing so JsonReadProtector receives the file and LoadFromJson can
            // derive Name from the path.
            LoadedFromJsonFilePath = jsonFilePath;
            LoadedFromScope = scope;

            // For example "Groups/Foo/style.json" gives "Groups/Foo/style.png".
            var imageFilePath = ZlpPathHelper.ChangeExtension(jsonFilePath, ".png");
            _imageBytes = ZlpIOHelper.FileExists(imageFilePath) ? ZlpIOHelper.ReadAllBytes(imageFilePath) : null;

            var jsonContent = new ZlpFileInfo(jsonFilePath)
                .CheckExists()
                .ReadAllText(Encoding.UTF8);
            LoadFromJsonString(jsonContent);

            // Name becomes the containing folder, "Foo" in the example above, overriding any name
            // set while parsing.
            Name = new ZlpFileInfo(jsonFilePath).Directory.Name;
        }

        /// <summary>
        /// Re-reads content.xml from the JSON file's folder, so it must follow LoadFromJsonFile; it
        /// replaces all six content properties at once.
        /// </summary>
        public void ReloadContent()
        {
            var contentXmlFilePath = ZlpPathHelper.Combine(LoadedFromJsonFolderPath, "content.xml");
            loadContentFromXml(contentXmlFilePath);
        }

        private void loadContentFromXml(string contentXmlFilePath)
        {
            var doc = new XmlDocument();
            doc.Load(contentXmlFilePath);

            // Runs on the whole loaded document before any node is turned into a model, so the
            // loaders see its adjusted state.
            ArticleGroupImportOidRewriter.AdjustObjectIDs(doc);
            loadContentFromXml((XmlNode)doc);
        }

        private void loadContentFromXml(XmlNode doc)
        {
            // If there is no "articleGroup" root, each ?. chain short-circuits and all six content
            // properties become null rather than empty arrays.
            var articleGroupNode = doc.SelectSingleNode("articleGroup");

            PageAttributes = articleGroupNode
                ?.SelectNodes("attributes/attribute")
                ?.Cast<XmlNode>()
                .Select(n => AttributeLoader.LoadAttribute(n, new AttributeLoaderInformation()))
                .ToArray();

            // Sorted after loading, so XML order does not matter; OrderBy is stable, so equal
            // positions keep document order.
            ContentParagraphs = articleGroupNode?.SelectNodes("paragraphs/paragraph")
                ?.Cast<XmlNode>()
                .Select(n => ParagraphLoader.LoadParagraph(n, new ParagraphLoaderInformation()))
                .OrderBy(m => m.OrderPosition)
                .ToArray();

            // Image and file assets resolve their files against the "media" subfolder of the JSON
            // folder.
            ImageAssets = articleGroupNode?.SelectNodes("imageAssets/image")
                ?.Cast<XmlNode>()
                .Select(n => ImageAssetLoader.LoadImageAsset(n, 
                    new ImageAssetLoaderInformation
                    {
                        MediaFolderPath = new ZlpDirectoryInfo(LoadedFromJsonFolderPath).CombineDirectory("media")
                    }))
                .ToArray();

            FileAssets = articleGroupNode?.SelectNodes("fileAssets/file")
                ?.Cast<XmlNode>()
                .Select(n => FileAssetLoader.LoadFileAsset(n, 
                    new FileAssetLoaderInformation
                    {
                        MediaFolderPath = new ZlpDirectoryInfo(LoadedFromJsonFolderPath).CombineDirectory("media")
                    }))
                .ToArray();

            AssetCategories = articleGroupNode?.SelectNodes("imageAssetCategories/imageCategory")
                ?.Cast<XmlNode>()
                .Select(n => ImageAssetCategoryLoader.LoadImageAssetCategory(n,
                    new ImageAssetCategoryLoaderInformation()))
                .ToArray();

            // Only the first "logo" element is used, with files under the "assets" subfolder; no
            // logo element gives null.
            LayoutLogo = articleGroupNode?.SelectNodes("logo")
                ?.Cast<XmlNode>()
                .Select(n => LayoutLogoLoader.LoadLayoutLogo(n,
                    new LayoutLogoLoaderInformation()
                    {
                        AssetFolderPath = new ZlpDirectoryInfo(LoadedFromJsonFolderPath).CombineDirectory("assets")
                    }))
                .FirstOrDefault();
        }

        public void LoadFromJsonString(string json)
        {
            // Parsing and loading run inside JsonReadProtector.Protect, which gets the source file
            // and the raw text.
            JsonReadProtector.Protect(new ZlpFileInfo(LoadedFromJsonFilePath), json, () =>
            {
                var jObject = JObject.Parse(json);
                LoadFromJson(jObject);
            });
        }

        private void LoadFromJson(JObject j)
        {
            // Cleared first so keys from an earlier load do not survive a reload.
            _dynamicSettings.Clear();

            var settings = j["settings"];
            if (settings != null)
                StyleSettingsLoader.Load(settings, _dynamicSettings);

            // Only fills Name when it is still empty, so a name already set is kept.
            if (String.IsNullOrEmpty(Name) && !String.IsNullOrEmpty(LoadedFromJsonFilePath))
            {
                Name = new ZlpFileInfo(LoadedFromJsonFilePath).Directory.Name;
            }

            _attributes.Clear();

            // "as JArray" yields null when "attributes" is missing or is not an array.
            _attributes.AddRange(AttributesLoader.LoadAttributes(j["attributes"] as JArray).ToArray());
        }

        public string Name { get; set; }

        /// <summary>
        /// Reads the "version" setting: "1.2" gives Version 1.2, missing or empty gives 0.0, and a
        /// malformed value makes Version.Parse throw.
        /// </summary>
        public Version Version
        {
            get
            {
                var value = ConvertHelper.ToString(_dynamicSettings["version"]);

                if (!String.IsNullOrEmpty(value))
                    return Version.Parse(value);
                else
                    return new Version();
            }
        }

        /// <summary>
        /// Defaults to the configured "requiredFeature" default, or FeatureTypes.None, when the
        /// setting is absent.
        /// </summary>
        public FeatureTypes RequiredFeature
        {
            get
            {
                var value = _dynamicSettings["requiredFeature"];

                return ConvertHelper.ToEnum<FeatureTypes>(value, WebArticleStyleJsonDefaults.GetDefaultForSettings("requiredFeature", FeatureTypes.None));
            }
        }

        private string[] AllowedAreaNames
        {
            get
            {
                var s = ConvertHelper.ToString(_dynamicSettings["allowedAreas"], WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("allowedAreas", null));
                return ArticleStyleHelper.SplitAreaNames(s);
            }
        }

        /// <summary>
        /// True when the group's folder sits inside a folder named "_deprecated" (any case), e.g.
        /// "_deprecated/Foo/style.json".
        /// </summary>
        public bool IsDeprecated
        {
            get
            {
                return !String.IsNullOrEmpty(LoadedFromJsonFolderPath) && new ZlpDirectoryInfo(LoadedFromJsonFolderPath).Parent.Name.EqualsNoCase("_deprecated");
            }
        }

        /// <summary>
        /// Prefers the "uiName" setting and falls back to Name when it is null or empty.
        /// </summary>
        public string UINameIntelligent
        {
            get
            {
                if (!String.IsNullOrEmpty(UIName))
                    return UIName;
                else
                    return Name;
            }
        }

        /// <summary>
        /// Missing value falls back to the configured default or 0.
        /// </summary>
        public int OrderPosition
        {
            get
            {
                var value = _dynamicSettings["orderPosition"];

                return ConvertHelper.ToInt32(value, WebArticleStyleJsonDefaults.GetDefaultForSettings("orderPosition", 0));
            }
        }

        public string RootCategoryInternalName
        {
            get
            {
                var value = _dynamicSettings["mainCategory"];

                return ConvertHelper.ToString(value, WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("mainCategory", null));
            }
        }

        public string ChildCategoryInternalName
        {
            get
            {
                var value = _dynamicSettings["category"];

                return ConvertHelper.ToString(value, WebArticleStyleJsonDefaults.GetDefaultForSettings<string>("category", null));
            }
        }

        /// <summary>
        /// No configured default here, unlike the category properties.
        /// </summary>
        public string FilterAndSearchKeywords
        {
            get
            {
                var value = _dynamicSettings["searchKeywords"];

                return ConvertHelper.ToString(value);
            }
        }

        public string UIName
        {
            get
            {
                var value = _dynamicSettings["uiName"];

                return ConvertHelper.ToString(value);
            }
        }

        /// <summary>
        /// Returns the internal list itself, so callers see changes from later loads or copies.
        /// </summary>
        public IEnumerable<WebAttribute> Attributes
        {
            get
            {
                return _attributes;
            }
        }

        /// <summary>
        /// These models are set only by ReloadContent or CopyFrom and stay null until then.
        /// </summary>
        internal ParagraphModel[] ContentParagraphs { get; private set; }
        internal FileAssetModel[] FileAssets { get; private set; }
        internal ImageAssetModel[] ImageAssets { get; private set; }
        internal AssetCategoryModel[] AssetCategories { get; private set; }
        internal AttributeModel[] PageAttributes { get; private set; }
        internal LayoutLogoModel LayoutLogo { get; private set; }

        /// <summary>
        /// Uses the stored PNG when present, otherwise the built-in article image.
        /// </summary>
        MemoryStreamImageHolder IOnPageInsertable.GetLargeImage()
        {
            return GetCoreLargeImage() ?? getDefaultLargeImage();
        }

        private MemoryStreamImageHolder GetCoreLargeImage()
        {
            // A zero-length PNG counts as missing, so the default image is used.
            if (_imageBytes != null && _imageBytes.Length > 0)
            {
                return new MemoryStreamImageHolder(_imageBytes);
            }
            else
            {
                return null;
            }
        }

        private static MemoryStreamImageHolder getDefaultLargeImage()
        {
            return new MemoryStreamImageHolder(ResourcesHolder.Img_LargeStyleArticle);
        }

        /// <summary>
        /// Read from "onlyForInlineEditing", defaulting to the configured value or false.
        /// </summary>
        bool IOnPageInsertable.IsExplicitInlineEditingStyle
        {
            get
            {
                var value = _dynamicSettings["onlyForInlineEditing"];

                return ConvertHelper.ToBoolean(value, WebArticleStyleJsonDefaults.GetDefaultForSettings<bool>("onlyForInlineEditing", false));
            }
        }
    }
}
