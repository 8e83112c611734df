/*
 * Represents an article page item that holds an item template name, a plain-text excerpt and a
 * dictionary of named field values, with its style taken either from an explicitly assigned style
 * or looked up by StyleName. Load reads the columns from a DataRow and parses the FieldValues XML
 * into the dictionary, while the protected Store writes them back with every value in a CDATA
 * section. The public Store stops at once for read-only projects. Otherwise it picks a default
 * item template if none is set, then recomputes the excerpt and search Index, and only then lets
 * the base class persist the row. The asset methods scan every string field value for referenced
 * images and files.
 */
#region Using
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Dynamic;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

using NorvoFen.CommonInterfaces;

using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles
{
    public class WebArticle 
           : WebPageItem
     {
        #region private declarations
        /// <summary>
        /// Recomputed by UpdateCalculatedFields on every public Store, so a value assigned through
        /// Excerpt is replaced before it is written.
        /// </summary>
        private string _excerpt;
        private string _itemTemplateName;
        /// <summary>
        /// Set only through ElementStyle; while null, GetStyle falls back to a lookup by StyleName.
        /// </summary>
        private WebArticleStyle _style = null;

        /// <summary>
        /// Maps field names to values and is persisted as the FieldValues XML. loadFieldValues,
        /// CopyFrom and AssignElementValues replace the whole instance, so a reference taken
        /// earlier from Values or ElementValues can point at the old dictionary.
        /// </summary>
        private StringObjectDictionary _values = new StringObjectDictionary();
        #endregion

        #region public methods
        public WebArticle(WebProject webProject) : base(PageItemType.Article, webProject) { }
        public WebArticle(WebPage parentPage) : base(PageItemType.Article, parentPage) { }
        #endregion

        #region public properties
        public string ItemTemplateName
        {
            get { return _itemTemplateName; }
            set { _itemTemplateName = value; }
        }

        public override StringObjectDictionary Values
        {
            get
            {
                return _values;
            }
        }

        public string Excerpt
        {
            get { return _excerpt; }
            set { _excerpt = value; }
        }

        /// <summary>
        /// The getter resolves through GetStyle with Bubble lookup. The setter uses a type check,
        /// so assigning any style that is not a WebArticleStyle stores null and falls back to the
        /// lookup by name.
        /// </summary>
        public WebStyleBase ElementStyle
        {
            get
            {
                return GetStyle();
            }
            internal set
            {
                _style = value as WebArticleStyle;
            }
        }
        #endregion

        #region IDynamicDialogPartProvider
        /// <summary>
        /// Returns the same dictionary instance as Values, so edits made through either one are
        /// written on the next store.
        /// </summary>
        public StringObjectDictionary ElementValues
        {
            get
            {
                return _values;
            }
        }

        public WebPageItem PageItem
        {
            get
            {
                return this;
            }
        }
        #endregion IDynamicDialogPartProvider

        #region host methods
        /// <summary>
        /// The base row is loaded first. When FieldValues is empty, loadFieldValues leaves the
        /// current dictionary as it is.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _itemTemplateName, row["ItemTemplate"]);
            DBHelper.ReadField(out _excerpt, row["Excerpt"]);

            string values;
            DBHelper.ReadField(out values, row["FieldValues"]);
            loadFieldValues(values);
        }

        protected override WebStyleBase GetElementStyle()
        {
            return ElementStyle;
        }
        #endregion

        #region store helper
        public override void Store(StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
            {
                return; // stop here ...
            }

            // SetDefaultItemTemplate throws when StyleName is empty or the style has no associated
            // item templates, so storing such an article fails here.
            if (string.IsNullOrEmpty(_itemTemplateName))
            {
                SetDefaultItemTemplate();
            }

            // Runs before base.Store so that the freshly computed excerpt and Index are the values
            // written to the row.
            UpdateCalculatedFields(storeInformation);

            base.Store(storeInformation);
        }

        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);

            row["ItemTemplate"] = DBHelper.WriteField(_itemTemplateName);
            row["Excerpt"] = DBHelper.WriteField(_excerpt);

            // Serialized as XML by storeFieldValues; loadFieldValues reads the same shape back.
            row["FieldValues"] = DBHelper.WriteField(
                storeFieldValues()
            );
        }
        #endregion

        #region validating
        /// <summary>
        /// Validates that all required data is available.
        /// </summary>
        /// <exception cref="ValidationException">Thrown when required data is not available.</exception>
        public override bool Validate(bool throwOnInvalid = true)
        {
            base.Validate(throwOnInvalid);

            // The range is checked only when both dates are valid, so one missing date never fails
            // validation.
            if
            (
                DateTimeHelper.IsDateValid(ActiveBegin) &&
                DateTimeHelper.IsDateValid(ActiveEnd) &&
                ActiveBegin > ActiveEnd
            )
            {
                throw new ValidationException(Resources.Str_WebPage_ValidationBeginMustBeBeforeTheValidationEnd);
            }

            // Uniqueness is checked against other articles, passing the own ID so the article does
            // not clash with itself. An empty ObjectID skips both ObjectID checks.
            if (!string.IsNullOrEmpty(ObjectID) && WebProject.ArticleManager.IsArticleObjectIDInUse(ObjectID, ID))
            {
                throw new ValidationException(Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
            }

            if (!string.IsNullOrEmpty(ObjectID) && !ProducerStringHelper.IsValidObjectID(ObjectID))
            {
                throw new ValidationException(Resources.Str_WebDatabase_TheSpecifiedObjectIDIsInvalid);
            }

            return true;
        }
        #endregion

        #region public methods
        public WebArticleStyle GetStyle(WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
        {
            return _style ?? WebArticleStyle.GetArticleStyleByName(WebProject, StyleName, lookupKind);
        }

        public override void UpdateCalculatedFields(StoreInformation storeInformation)
        {
            base.UpdateCalculatedFields(storeInformation);

            _excerpt = string.Empty;
            Index = string.Empty;
            // True when there is no style or when its IncludeInSearchIndex is anything but false,
            // so an article without a style is still indexed by name.
            bool wantIncludeInIndex = GetStyle() is not { IncludeInSearchIndex: false };
            if (wantIncludeInIndex)
            {
                Index = Index + Name + " ";
            }

            // Looked up by StyleName rather than through GetStyle, so an explicitly assigned
            // _style does not decide where the excerpt comes from.
            WebArticleStyle style = WebArticleStyle.GetArticleStyleByName(WebProject, StyleName);

            bool useFormatString = false;

            if (style != null)
            {
                // When the style names a format-string field, that field's value becomes the
                // excerpt and the field-definition branch below is skipped.
                string formatStringFieldName = style.PageItemMetaInfoDetails.FormatStringFieldName;
                if (!string.IsNullOrEmpty(formatStringFieldName))
                {
                    _excerpt = ConvertHelper.ToString(_values[formatStringFieldName]);
                    if (!string.IsNullOrEmpty(_excerpt))
                    {
                        _excerpt = _excerpt.Trim();
                    }

                    useFormatString = true;
                }

                // Also runs when there is no format-string field, in which case the excerpt is
                // still empty and is returned unchanged.
                _excerpt = doTrimExcerpt(_excerpt);
            }

            // Fallback path when there is no format-string field. It uses the style's own Excerpt
            // text, or else the formatted value of the field at position 0.
            if
            (
                !useFormatString && 
                style != null &&
                style.FieldDefinitions != null &&
                style.FieldDefinitions.Length > 0
            )
            {
                WebStyleFieldDefinitionBase fieldDefinition = style.GetFieldByPosition(0);
                if (fieldDefinition != null)
                {
                    _excerpt = style.Excerpt;
                    _excerpt = _excerpt.Trim();
                    // The first field is formatted only when the style's Excerpt is empty after
                    // trimming.
                    if (string.IsNullOrEmpty(_excerpt) && !string.IsNullOrEmpty(fieldDefinition.Name))
                    {
                        _excerpt = fieldDefinition.FormatString(_values[fieldDefinition.Name], storeInformation);
                        if (!string.IsNullOrEmpty(_excerpt))
                        {
                            _excerpt = _excerpt.Trim();
                        }
                    }

                    _excerpt = doTrimExcerpt(_excerpt);
                }

                // Fields are appended to the Index only when no format-string field is set.
                // Example: Name "News", field "title" with "Hello" indexed and field "body" not
                // indexed gives Index "News Hello ".
                if (wantIncludeInIndex)
                {
                    string formatStringFieldName = style.PageItemMetaInfoDetails.FormatStringFieldName;
                    if (string.IsNullOrEmpty(formatStringFieldName))
                    {

                        // Each result of GetFieldByPosition is null-checked, so positions without
                        // a definition add nothing.
                        for (int pos = 0; pos <= style.FieldDefinitions.Length; pos++)
                        {
                            fieldDefinition = style.GetFieldByPosition(pos);
                            if (fieldDefinition != null)
                            {
                                if (!string.IsNullOrEmpty(fieldDefinition.Name))
                                {
                                    if (fieldDefinition.IncludeInSearchIndex)
                                    {
                                        Index = Index + fieldDefinition.FormatString(_values[fieldDefinition.Name], storeInformation) + " ";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strips HTML tags and entities, turns CR, LF and tab into spaces, collapses whitespace
        /// runs to one space and trims; null or empty input is returned as is. Example:
        /// "&lt;p&gt;Hi\r\n\tthere&lt;/p&gt;" loses its tags to give "Hi\r\n\tthere", becomes "Hi
        /// there", then "Hi there".
        /// </summary>
        private static string doTrimExcerpt(string excerpt)
        {
            if (!string.IsNullOrEmpty(excerpt))
            {
                excerpt = ProducerStringHelper.StripHtmlTags(excerpt);
                excerpt = ProducerStringHelper.StripHtmlEntities(excerpt);

                excerpt = excerpt.Replace('\r', ' ');
                excerpt = excerpt.Replace('\n', ' ');
                excerpt = excerpt.Replace('\t', ' ');
                excerpt = excerpt.Replace("  ", " ");
                excerpt = excerpt.Replace("  ", " ");

                Regex regex = new Regex(@"\s{2,}", RegexOptions.IgnoreCase);

                excerpt = regex.Replace(excerpt, " ");
                excerpt = regex.Replace(excerpt, " ");

                excerpt = excerpt.Replace('\r', ' ');
                excerpt = excerpt.Replace('\n', ' ');
                excerpt = excerpt.Replace('\t', ' ');
                excerpt = excerpt.Replace("  ", " ");
                excerpt = excerpt.Replace("  ", " ");

                excerpt = excerpt.Trim();
            }

            return excerpt;
        }

        /// <summary>
        /// Appends the Index and then each field value, each followed by a space, in the
        /// dictionary's key order, to the base excerpt.
        /// </summary>
        public override string CalcExcerpt()
        {
            string excerpt = base.CalcExcerpt();
            excerpt = excerpt + Index + " ";

            return _values.Keys.Aggregate(
                    excerpt,
                    (current, key) => current + _values[key] + " "
                );
        }

        /// <summary>
        /// Chooses the style's DefaultItemTemplateName, or "Standard" when that is empty, if the
        /// available templates contain it under a case-insensitive match. The list's own spelling
        /// is kept; otherwise the first available template is used. Example: default "standard"
        /// with ["Compact", "Standard"] gives "Standard". Returns this for chaining.
        /// </summary>
        public WebArticle SetDefaultItemTemplate()
        {
            if (string.IsNullOrEmpty(StyleName))
            {
                throw new Exception("Stilname ist leer.");
            }

            string[] itemTemplatesNames = WebProject.TemplateProjectsManager.GetIntersectItemTemplatesNames(WebProject, this);

            if (itemTemplatesNames == null || itemTemplatesNames.Length <= 0)
            {
                throw new ApplicationException(string.Format(Resources.Str_WebArticle_NoViewsAreAssociatedWithTheArticleStyle, StyleName));
            }

            string itemTemplateName = GetStyle().DefaultItemTemplateName;
            if (string.IsNullOrEmpty(itemTemplateName))
            {
                itemTemplateName = "Standard";
            }

            bool gotItemTemplateName = false;
            foreach (string testItemTemplateName in itemTemplatesNames)
            {
                if (string.Compare(testItemTemplateName, itemTemplateName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _itemTemplateName = testItemTemplateName;
                    gotItemTemplateName = true;
                    break;
                }
            }

            if (!gotItemTemplateName)
            {
                ItemTemplateName = itemTemplatesNames[0];
            }

            return this;
        }

        /// <summary>
        /// The self-copy guard keeps the article from rebuilding its dictionary from itself. Field
        /// values go into a new dictionary, so later key changes on either article do not affect
        /// the other; _style is not copied.
        /// </summary>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            if (source != this)
            {
                WebArticle webArticle;
                webArticle = source as WebArticle;
                if (webArticle != null)
                {
                    this._itemTemplateName = webArticle._itemTemplateName;
                    this._excerpt = webArticle._excerpt;
                    this._values = new StringObjectDictionary(webArticle._values);
                }
            }
        }

        public override WebAssetCollection GetReferredAssets(StoreInformation storeInformation)
        {
            WebAssetCollection referedAssets = new WebAssetCollection();

            #region Internal-ImageFile
            // Non-string values become null through the as-cast before they are passed to the
            // image controller. AssetGetMode.All is used here, while GetReferredFileAndImageAssets
            // asks only for images and files.
            foreach (string key in ElementValues.Keys)
            {
                string elValue = ElementValues[key] as string;
                WebPageItemImageController.GetReferedAssets(
                    WebProject,
                    ref referedAssets,
                    elValue,
                    WebPageItemImageController.AssetGetMode.All
                );
            }
            #endregion Internal-ImageFile
            return referedAssets;
        }

        public override WebAssetCollection GetReferredFileAndImageAssets(StoreInformation storeInformation)
        {
            WebAssetCollection referedAssets = new WebAssetCollection();

            #region Internal-ImageFile
            foreach (string key in ElementValues.Keys)
            {
                string elValue = ElementValues[key] as string;
                WebPageItemImageController.GetReferedAssets(
                    WebProject,
                    ref referedAssets,
                    elValue,
                    WebPageItemImageController.AssetGetMode.Images | WebPageItemImageController.AssetGetMode.Files
                );
            }
            #endregion Internal-ImageFile

            return referedAssets;
        }
        #endregion public methods

        #region helper
        /// <summary>
        /// Expects the shape "&lt;fields&gt;&lt;field
        /// name=...&gt;value&lt;/field&gt;&lt;/fields&gt;". Invalid XML characters are removed
        /// before parsing, and with XmlResolver null no external resources are resolved. The
        /// dictionary is replaced only when the field node query returns a list.
        /// </summary>
        private void loadFieldValues(string values)
        {
            if(!string.IsNullOrEmpty(values))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

                XmlNodeList fieldsNodes = doc.SelectNodes("/fields/field");
                if (fieldsNodes != null)
                {
                    _values = new StringObjectDictionary();
                    foreach (XmlNode fieldNode in fieldsNodes)
                    {
                        // Undoes the nested-CDATA escaping applied in storeFieldValues.
                        if (fieldNode.Attributes != null) _values[fieldNode.Attributes["name"].Value] = ProducerStringHelper.CheckUnescapeForNestedCDataSection(fieldNode.InnerText);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the reverse of loadFieldValues and skips empty keys. Example: {title: "Hi"} gives
        /// "&lt;fields&gt;&lt;field
        /// name="title"&gt;&lt;![CDATA[Hi]]&gt;&lt;/field&gt;&lt;/fields&gt;". Values are converted
        /// to strings and escaped so that a nested CDATA end cannot close the section early.
        /// </summary>
        private string storeFieldValues()
        {
            XmlDocument doc = XmlHelper.CreateDocument();

            XmlElement fieldsElement = doc.CreateElement("fields");
            doc.AppendChild(fieldsElement);

            foreach (string fieldName in _values.Keys)
            {
                if (!string.IsNullOrEmpty(fieldName))
                {
                    XmlElement fieldElement = doc.CreateElement("field");
                    fieldElement.SetAttribute("name", fieldName);

                    fieldElement.AppendChild(doc.CreateCDataSection(ProducerStringHelper.CheckEscapeForNestedCDataSection(ConvertHelper.ToString(_values[fieldName]))));

                    fieldsElement.AppendChild(fieldElement);
                }
            }

            return doc.OuterXml;
        }

        /// <summary>
        /// Builds a new dictionary from the given one rather than keeping the caller's instance.
        /// </summary>
        internal void AssignElementValues(StringObjectDictionary values)
        {
            this._values = new StringObjectDictionary(values);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// The clone is created against the project rather than a parent page and then takes its
        /// data through CopyFrom.
        /// </summary>
        public override object Clone(StoreInformation storeInformation)
        {
            WebArticle clone = new WebArticle(WebProject);
            clone.CopyFrom(this, storeInformation);
            return clone;
        }

        #endregion
     }
}
