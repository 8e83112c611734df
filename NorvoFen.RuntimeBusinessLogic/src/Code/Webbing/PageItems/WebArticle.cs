using System;
using System.Xml;
using System.Data;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.App;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Visibility;
using NorvoFen.RuntimeBase.Code.XmlSerialization;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using NorvoFen.RuntimeBase.Code.Xml;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItemLogics.Impl.Article;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Represents a single article. Inside the article individual fields can be stored.
	/// Based on the article style the number of fields and the fields themselves can vary.
	/// <seealso cref="WebArticleStyle" /> class.
	/// </summary>
	[ComVisible(true)]
	public class WebArticle : NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems.WebPageItem, NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems.IDynamicDialogPartProvider
	{
        
        #region Private Fields
        /// <summary>
        /// Replaced wholesale by LoadFieldValues and CopyFrom, so callers holding the Values
        /// dictionary keep the old instance after a load or copy.
        /// </summary>
        private NorvoFen.RuntimeBase.Code.Collections.StringObjectDictionary _values = new NorvoFen.RuntimeBase.Code.Collections.StringObjectDictionary();
        private string _itemTemplateName = null;
        private string _excerpt = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new empty instance of the <see cref="WebArticle" /> class.
        /// </summary>
        public WebArticle(NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.WebProject webProject)
            : base(NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems.PageItemType.Article, webProject)
        {
            this._versionInfo = new WebVersionInformation(webProject, AssociatedVersionType.Article);
        }

        /// <summary>
        /// Initializes a new instance the <see cref="WebArticle" /> class and populates
        /// it with the specified parent page.
        /// </summary>
        public WebArticle(NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.WebPage parentPage)
            : base(NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems.PageItemType.Article, parentPage)
        {
            this._versionInfo = new WebVersionInformation(this.WebProject, AssociatedVersionType.Article);
        }
        #endregion

        #region Properties and Methods
        
        #region TemplateName

        [ProducerScripting]
        public string ItemTemplateName
		{
			get { return this._itemTemplateName; }
            set { this._itemTemplateName = value; }
		}
        #endregion

        #region Values
        [ProducerScripting]
        public StringObjectDictionary Values
        {
            get { return this._values; }
        }

        [ProducerScripting]
        public object GetValue(string key)
        {
            return this._values[key];
        }
        #endregion

        #region Excerpt
        [ProducerScripting]
        public string Excerpt
        {
            get { return _excerpt; }
            set { _excerpt = value; }
        }


        #endregion
        #endregion

        #region Private Stuff

        #region LoadFieldValues
        /// <summary>
        /// A null or empty string leaves the current values untouched; otherwise the stored
        /// dictionary is replaced by one built only from the XML, so keys absent from the XML are
        /// dropped.
        /// </summary>
        private void LoadFieldValues(string values)
        {
            if (!string.IsNullOrEmpty(values))
            {
                System.Xml.XmlDocument document = new XmlDocument();
                // http://www.w3.org/TR/REC-xml/#sec-cdata-sect
                // "0x9 | 0xA | 0xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]"
                document.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
                // Expects the shape written by StoreFieldValues: a "fields" root with one "field"
                // element per key, named by its "name" attribute.
                XmlNodeList list = document.SelectNodes("/fields/field");
                if (list != null)
                {
                    this._values = new StringObjectDictionary();
                    foreach (XmlNode node in list)
                    {
                        // A field without a "name" attribute throws here; a repeated name keeps
                        // the last value seen.
                        this._values[node.Attributes["name"].Value] = ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
                    }
                }
            }
        }
        #endregion

        #region StoreFieldValues
        /// <summary>
        /// Empty or null keys are skipped, so they never survive a store and reload.
        /// </summary>
        private string StoreFieldValues()
        {
            XmlDocument document = XmlHelper.CreateDocument();
            XmlElement fields = document.CreateElement("fields");
            document.AppendChild(fields);
            foreach (string key in this._values.Keys)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    XmlElement field = document.CreateElement("field");
                    field.SetAttribute("name", key);
                    // Every value is written as text inside a CDATA section, so non-string values
                    // come back as strings after LoadFieldValues.
                    field.AppendChild(document.CreateCDataSection(ProducerStringHelper.CheckEscapeForNestedCDataSection(ConvertHelper.ToString(this._values[key]))));
                    fields.AppendChild(field);                    
                }
            }

            return document.OuterXml;
        }
        #endregion

        #endregion

        #region Public Implementations

        #region Copy
        /// <summary>
        /// Copies the specified page item deeply even across pages.
        /// </summary>
        /// <param name="sourcePageItem">The page item that should be copied.</param>
        /// <param name="newPage">The new page the page item are joined to.</param>
        public override void CopyAndStoreDeepFrom(NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems.WebPageItem sourcePageItem, NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.WebPage newPage)
        {
            // Article fields are copied before the base copy runs; a source that is not a
            // WebArticle passes null here.
            this.CopyFrom(sourcePageItem as WebArticle);
            base.CopyAndStoreDeepFrom(sourcePageItem, newPage);
        }
        #endregion

        #region Load
        /// <summary>
        /// Loads a web article from a <see cref="System.Data.DataRow" /> into a new instance of <see cref="WebArticle" />.
        /// </summary>
        /// <param name="row">A <see cref="DataRow" /> containing the web article information.</param>
        /// <returns>The currently loaded instance.</returns>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out this._itemTemplateName, row["ItemTemplate"]);
            DBHelper.ReadField(out this._excerpt, row["Excerpt"]);
            string temp;
            DBHelper.ReadField(out temp, row["FieldValues"]);
            // Field values are read last because LoadFieldValues may replace the whole dictionary.
            this.LoadFieldValues(temp);
        }
        #endregion

        #region Store
        /// <summary>
        /// Calculates the excerpt, then stores the web article with all its fields.
        /// </summary>
        /// <remarks>
        /// Must be called inside a transaction.
        /// </remarks>
        public override void Store()
        {
            // The template must be set before the calculated fields and the base store, and
            // SetDefaultItemTemplate throws when the style has no views, aborting the store.
            if (string.IsNullOrEmpty(this._itemTemplateName))
            {
                this.SetDefaultItemTemplate();
            }
            this.UpdateCalculatedFields();

            base.Store();
        }

        /// <summary>
        /// Stores the <see cref="WebArticle"/> into the <see cref="DataRow"/>.
        /// </summary>
        public override void Store(DataRow row)
        {
            base.Store(row);

            // Only the template name goes into the main row; excerpt and field values are written
            // in StoreVersioned.
            row["ItemTemplate"] = DBHelper.WriteField(this._itemTemplateName);
        }

        /// <summary>
        /// Stores the <see cref="WebArticle"/> into the version row.
        /// </summary>
        public override void StoreVersioned(DataRow versionedRow)
        {
            base.StoreVersioned(versionedRow);

            versionedRow["Excerpt"] = DBHelper.WriteField(this._excerpt);
            versionedRow["FieldValues"] = DBHelper.WriteField(this.StoreFieldValues());
        }
        #endregion

        #region Validate
        /// <summary>
        /// Validates the current web article's information.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            // The order check applies only when both dates are valid, so a missing begin or end
            // never fails it.
            if (IsDateValid(this.ActiveBegin) && IsDateValid(this.ActiveEnd) && this.ActiveBegin > this.ActiveEnd)
            {
                throw new ValidationException(Resources.Str_WebPage_ValidationBeginMustBeBeforeTheValidationEnd);
            }

            // An empty ObjectID skips both the uniqueness and the format check.
            if (!string.IsNullOrEmpty(this.ObjectID) && this.WebProject.PageItemManager.IsPageItemObjectIDInUse(this.ObjectID, this.ID))
            {
                throw new ValidationException(Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
            }

            if (!string.IsNullOrEmpty(this.ObjectID) && !ProducerStringHelper.IsValidObjectID(this.ObjectID))
            {
                throw new ValidationException(Resources.Str_WebDatabase_TheSpecifiedObjectIDIsInvalid);
            }
        }
        #endregion

        #region Get 

        /// <summary>
        /// Get web article style from cache.
        /// </summary>
        /// <returns><see cref="WebArticleStyle" /> this article uses at item template.</returns>
        public WebArticleStyle GetStyle()
        {
            return this.GetStyle(WebStyleLookupKind.Bubble);
        }

        /// <summary>
        /// Get web article style from cache.
        /// </summary>
        /// <returns><see cref="WebArticleStyle" /> this article uses at item template.</returns>
        public WebArticleStyle GetStyle(WebStyleLookupKind lookupKind)
        {
            return this.WebProject.StyleManager.GetArticleStyleByName(this.StyleName, lookupKind);
        }
        #endregion
        
        #region UpdateCalculatedFields
        /// <summary>
        /// Updates the calculated fields.
        /// </summary>
        /// <remarks>
        /// Must be called inside a transaction.
        /// </remarks>
        public override void UpdateCalculatedFields()
		{
			base.UpdateCalculatedFields();

			// Both values are reset first so a missing style or a style without fields leaves them
			// empty rather than stale.
			this._excerpt = string.Empty;
			this.Index = string.Empty;
			
			WebArticleStyle style = this.WebProject.StyleManager.GetArticleStyleByName(this.StyleName, WebStyleLookupKind.Bubble);
			if (style != null && style.FieldDefinitions != null && style.FieldDefinitions.Length > 0)
			{
				WebStyleFieldDefinitionBase fieldDefinition;

				// The excerpt depends on position 0 existing, even when the style supplies its own
				// excerpt text.
				fieldDefinition = style.GetFieldByPosition(0);
				
				if (fieldDefinition != null)
				{
					//  Bubble-up configured Excerpt from Style
					this._excerpt = style.Excerpt;
					// Throws if the style's Excerpt is null.
					this._excerpt = this._excerpt.Trim();

					// Otherwise use first field
					if (string.IsNullOrEmpty(this._excerpt) && !string.IsNullOrEmpty(fieldDefinition.Name))
					{
						// The first field's formatted value is the fallback excerpt when the style
						// excerpt is blank after trimming.
						this._excerpt = fieldDefinition.FormatString(this._values[fieldDefinition.Name]);
						if (!string.IsNullOrEmpty(this._excerpt))
						{
							this._excerpt = this._excerpt.Trim();
						}
					}

					if (!string.IsNullOrEmpty(this._excerpt))
					{
						// Tags and entities are stripped before whitespace is collapsed, since
						// removing them can leave new runs of spaces.
						this._excerpt = ProducerStringHelper.StripHtmlTags(this._excerpt);
						this._excerpt = ProducerStringHelper.StripHtmlEntities(this._excerpt);
						
						this._excerpt = this._excerpt.Replace('\r', ' ');
						this._excerpt = this._excerpt.Replace('\n', ' ');
						this._excerpt = this._excerpt.Replace('\t', ' ');
						this._excerpt = this._excerpt.Replace("  ", " ");
						this._excerpt = this._excerpt.Replace("  ", " ");

						Regex regExWhiteSpaces = new Regex(@"\s{2,}", RegexOptions.IgnoreCase);
						this._excerpt = regExWhiteSpaces.Replace(this._excerpt, " ");
						this._excerpt = regExWhiteSpaces.Replace(this._excerpt, " ");

						this._excerpt = this._excerpt.Replace('\r', ' ');
						this._excerpt = this._excerpt.Replace('\n', ' ');
						this._excerpt = this._excerpt.Replace('\t', ' ');
						this._excerpt = this._excerpt.Replace("  ", " ");
						this._excerpt = this._excerpt.Replace("  ", " ");
                        
						this._excerpt = this._excerpt.Trim();
					}
				}


				//  The index summarizes all values
				for (int i = 0; i <= style.FieldDefinitions.Length; i++)
				{
					fieldDefinition = style.GetFieldByPosition(i);
					if (fieldDefinition != null && !string.IsNullOrEmpty(fieldDefinition.Name))
					{
						// Each value is followed by one space, so the index ends with a trailing
						// space, e.g. "Title Body ".
						this.Index += fieldDefinition.FormatString(this._values[fieldDefinition.Name]) + " ";
					}
				}
			}
		}
		#endregion

        /// <summary>
        /// Reads the stored XML straight from the database for this ID, not the in-memory values.
        /// </summary>
        public string GetRawFieldValuesXml()
        {
            const string SQL_STATEMENT = @"SELECT [FieldValues] 
					FROM [PageItem] 
					WHERE [ID]=@ID";
            return ConvertHelper.ToString(WebProject.DataQuerier.ExecuteValue(
                    SQL_STATEMENT,
                    WebProject.DataQuerier.CreateParameterCollection(
                    WebProject.DataQuerier.CreateParameter("@ID", ID)),
                    new DataCacheInformation("PageItem")));
        }

        
        /// <summary>
        /// Calculate the excerpt used in the index. It contains all the values of the article fields.
        /// </summary>
        public override string CalcExcerpt()
        {
            // Appends the index and then every raw value, so field values appear twice in the
            // result.
            string returnValue = base.CalcExcerpt();
            returnValue += this.Index + " ";
            foreach (string key in this._values.Keys)
            {
                returnValue += this._values[key] + " ";
            }
            return returnValue;
        }

        /// <summary>
        /// Since there are different views for an article style we must set the
        /// view which should be used, by default. We need the Application Template because
        /// it contains the default page template to use for the initial view.
        /// </summary>
        public void SetDefaultItemTemplate()
        {
            // Read all itemtemplate names that are associated with the same
            // applicationtempletes like we are.
            string[] itemTemplates = this.WebProject.TemplateProjectsManager.GetIntersectItemTemplatesNames(this);
            // A null or empty list is an error; without a view the article cannot be stored.
            if (itemTemplates == null || itemTemplates.Length <= 0)
            {
                throw new ApplicationException(
                    String.Format(Resources.Str_WebArticle_NoViewsAreAssociatedWithTheArticleStyle, this.StyleName));
            }

            string defaultItemTemplateName = this.GetStyle().DefaultItemTemplateName;
            if (string.IsNullOrEmpty(defaultItemTemplateName))
            {
                // "Standard" is the fallback name when the style names no default view.
                defaultItemTemplateName = "Standard";
            }

            bool defaultExists = false;
            foreach (string itemTemplate in itemTemplates)
            {
                // Case-insensitive match; the name is taken from the list so its stored casing
                // wins.
                if (String.Compare(itemTemplate, defaultItemTemplateName, true) == 0)
                {
                    this._itemTemplateName = itemTemplate;
                    defaultExists = true;
                    break;
                }
            }

            if (!defaultExists)
            {
                // try to find a view other than the style default. And take this one.
                this.ItemTemplateName = itemTemplates[0];
            }
        }
        #endregion

        #region Public Overrides
        /// <summary>
        /// Copies the specified Source.
        /// </summary>
        /// <param name="source">The source.</param>
        public override void CopyFrom(DBObjectBase source)
        {
            base.CopyFrom(source);
            // Copying onto itself is skipped so the dictionary is not replaced by a copy of
            // itself.
            if (source != this)
            {
                WebArticle article = source as WebArticle;

                if (article != null)
                {
                    this._itemTemplateName = article._itemTemplateName;
                    // A new dictionary is built so the copy and the source do not share field
                    // values.
                    this._values = new StringObjectDictionary(article._values);
                    this._excerpt = article._excerpt;
                }
            }
        }

        #region GetReferredAssets

        /// <summary>
        /// Gets all assets links that are referenced by this render container.
        /// </summary>
        /// <remarks>
        /// This method does not check the values of fields of unknown type (i.e. not "LinkList")
        /// and does not recognize links from database applications (i.e. href:=er://[ID:3]).
        /// </remarks>
        /// <returns>An array of <see cref="WebAsset" /> object.</returns>
        /// <seealso cref="GetReferredFileAndImageAssets"/>
        public override WebAssetCollection GetReferredAssets(VersioningVersion versioningVersion)
        {
            WebAssetCollection retVal = new WebAssetCollection();

            foreach (string key in ElementValues.Keys)
            {
                // Non-string values become null here and are passed on as null.
                string value = ElementValues[key] as string;
                ProcessGetReferedAssets(ref retVal, value, versioningVersion, false);
            }

            return retVal;
        }

        /// <summary>
        /// Gets all images and files that are referenced by this render container.
        /// </summary>
        /// <returns>An array of <see cref="WebAsset" /> object.</returns>
        /// <seealso cref="GetReferredAssets"/>
        public override WebAssetCollection GetReferredFileAndImageAssets(VersioningVersion versioningVersion)
        {
            WebAssetCollection retVal = new WebAssetCollection();

            foreach (string key in ElementValues.Keys)
            {
                string value = ElementValues[key] as string;
                ProcessGetReferedAssets(ref retVal, value, versioningVersion, true);
            }

            return retVal;
        }
        #endregion
        #endregion

        #region IDynamicDialogPartProvider Members

        public WebStyleBase ElementStyle
        {
            get { return this.GetStyle(); }
        }

        public StringObjectDictionary ElementValues
        {
            get { return this.Values; }
        }

        public WebPageItem PageItem
        {
            get { return this; }
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            // The project constructor is used, so the clone gets no parent page from construction;
            // CopyFrom supplies the rest.
            var newObject = new WebArticle(this.WebProject);
            newObject.CopyFrom(this);
            return newObject;
        }

        #endregion

        public override string NameForScript
        {
            // The fixed name under which scripts see the current article.
            get { return "CurrentArticle"; }
        }

        public override string AlternativeNameForScript
        {
            get { return this.NameForScript; }
        }

        public override string XmlTypeName
        {
            get { return this.GetType().Name; }
        }
    }
}
