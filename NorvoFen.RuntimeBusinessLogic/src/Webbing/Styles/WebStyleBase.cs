/*
 * Holds one article style of a web project: its name, category, description, visibility and
 * page-item kind, a list of field definitions, and a bag of string settings that backs most of its
 * other properties. Load fills the object from a database row, parsing the FieldDefs XML into
 * definition objects and the DynamicSettings column into the settings bag. Store writes the same
 * columns back, but does nothing when the project is read-only. The name seen at load time is
 * kept, so that after a rename CheckEnsureNamesAdjusted can rewrite page items and template XML
 * that still use the old name. Styles sort by NormalOrderPosition and then by ordinal name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LicensingV12;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFen.CommonInterfaces;
using System.Linq;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using XmlHelper = Ralvenor.VoyagerLibrary.Common.XmlHelper;
using ConvertHelper = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles
{
    /// <summary>
    /// Base of the concrete style types, which must supply a default large image and a
    /// cross-project Clone. Equality and ordering come from CompareTo and look only at
    /// NormalOrderPosition and Name, never at ID.
    /// </summary>
    [DebuggerDisplay("Name = {Name}, ID = {ID}")]
    public abstract class WebStyleBase : WebEntityBase, IComparable, IComparable<WebStyleBase>, IEquatable<WebStyleBase>, ICloneableExtended
    {
        #region fields

        /// <summary>
        /// Falls back to WebStyleManager.StandardCategoryName whenever Load or Store finds it null
        /// or empty, so a stored row never carries an empty category.
        /// </summary>
        private string _childCategoryInternalName;

        private string _defaultViewName;

        private string _description;

        private bool _dontCachePageItem = false;

        private bool _includePageItemInRssFeed;

        private bool _isExplicitInlineEditingStyle;

        /// <summary>
        /// The name as of the last Load, ResetLoadedName, CopyFrom or completed rename adjustment.
        /// CheckEnsureNamesAdjusted compares it with _name to find references that still point at
        /// the old name.
        /// </summary>
        private string _loadedName;

        private string _name;

        private PageItemMetaInfo _pageItemMetaInfo;

        /// <summary>
        /// Kept as a plain int and cast to FeatureTypes by RequiredFeature. It has no column of its
        /// own: it travels as the requiredFeature attribute on the root of the FieldDefs XML.
        /// </summary>
        private int _requiredFeature;

		/// <summary>
		/// Persisted as an int in the Type column and cast back on load without any range check.
		/// </summary>
		private WebStyleVisibilityKind _visibilityKind;
		
		/// <summary>
		/// Backing store for every property below that reads or writes DynamicSettings by key. Load
		/// replaces it with whatever LoadDynamicSettings returns, so values set before Load do not
		/// survive it.
		/// </summary>
		private StringStringDictionary _dynamicSettings = new StringStringDictionary();

        /// <summary>
        /// Top-level definitions only; group definitions keep their children themselves. The order
        /// of this list is the order in which they are stored.
        /// </summary>
        private List<WebStyleFieldDefinitionBase> _fieldDefinitions = new List<WebStyleFieldDefinitionBase>();

        private bool _isUserSelectable = true;
        #endregion

        #region ctor

        protected WebStyleBase(WebProject webProject)
			: base(webProject)
		{
		}

        #endregion

        #region public properties

        public override bool IsEmpty
        {
            get
            {
                // A style counts as empty until it has a non-empty name, whatever else has been
                // set.
                return String.IsNullOrEmpty(_name);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string RootCategoryInternalName
        {
            get
            {
                // Unlike ChildCategoryInternalName, this category has no column of its own and is
                // persisted inside the dynamic settings.
                return _dynamicSettings["RootCategoryInternalName"];
            }
            set
            {
                _dynamicSettings["RootCategoryInternalName"] = value;
            }
        }

        public string ChildCategoryInternalName
        {
            get
            {
                return _childCategoryInternalName;
            }
            set
            {
                _childCategoryInternalName = value;
            }
        }

		/// <summary>
		/// UIName (for Backoffice), the shown UI name of the style
		/// </summary>
        public string UIName
        {
            get
            {
                return _dynamicSettings["UIName"];
            }
            set
            {
                _dynamicSettings["UIName"] = value;
            }
        }

        public string[] AllowedAreaNames
        {
            get
            {
                // The names are kept as one semicolon-joined string. Empty entries are dropped, so
                // "Main;;Side" reads back as ["Main", "Side"], and no stored value gives an empty
                // array.
                string flat = _dynamicSettings["AllowedAreaNames"];
                if (!string.IsNullOrEmpty(flat))
                {
                    return flat.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
                return new string[0];
            }
            set
            {
                // Assigning null stores null under the key, and the getter then returns an empty
                // array; ["Main", "Side"] is stored as "Main;Side".
                _dynamicSettings["AllowedAreaNames"] = (value == null) ? null : string.Join(";", value);
            }
        }

		/// <summary>
		/// UINameIntelligent, the shown UI name if neccessary our Name of the style.
		/// </summary>
		public string UINameIntelligent
		{
			get
			{
				// An empty UIName counts as missing, so both null and "" fall through to Name.
				string uiName = UIName;
				if (!string.IsNullOrEmpty(uiName))
				{
					return uiName;
				}
				return Name;
			}
		}

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public bool IncludePageItemInRssFeed
        {
            get
            {
                return _includePageItemInRssFeed;
            }
            set
            {
                _includePageItemInRssFeed = value;
            }
        }

		/// <summary>
		/// False = this Style cannot be entailed
		/// </summary>
		public bool CanEntail
		{
			get
			{
                // Every flag here is written with the invariant culture as "True" or "False". This
                // getter passes true as the second argument to ConvertHelper.ToBoolean, where most
                // flags pass none.
                return ConvertHelper.ToBoolean(DynamicSettings["CanEntail"],true);
			}
			set
			{
				DynamicSettings["CanEntail"] = value.ToString(CultureInfo.InvariantCulture);
			}
		}

        public bool IsExplicitInlineEditingStyle
        {
            get
            {
                return _isExplicitInlineEditingStyle;
            }
            set
            {
                _isExplicitInlineEditingStyle = value;
            }
        }

		/// <summary>
		/// NewWidget.
		/// Tells, that this Style, should be opened in a dialog with explicit Top bar and button area.
		/// </summary>
		public bool TreatAsWidget
		{
			get
			{
				return ConvertHelper.ToBoolean(DynamicSettings["TreatAsWidget"]);
			}
            set
            {
                DynamicSettings["TreatAsWidget"] = value.ToString(CultureInfo.InvariantCulture);
            }
		}

        public string DefaultItemTemplateName
        {
            get
            {
                return _defaultViewName;
            }
            set
            {
                _defaultViewName = value;
            }
        }

        public PageItemMetaInfo PageItemMetaInfo
        {
            get
            {
                return _pageItemMetaInfo;
            }
            set
            {
                _pageItemMetaInfo = value;
            }
        }

        public string PageItemMetaInfoInternalInformation
        {
            get
            {
                // Looks up the details attribute for the current enum value on each call, so the
                // result follows any change to PageItemMetaInfo.
                return PageItemMetaInfoDetailsAttribute.Get(_pageItemMetaInfo).InternalInformation;
            }
        }

        public PageItemMetaInfoDetailsAttribute PageItemMetaInfoDetails
        {
            get
            {
                return PageItemMetaInfoDetailsAttribute.Get(PageItemMetaInfo);
            }
        }

        public WebStyleFieldDefinitionBase[] FieldDefinitions
        {
            get
            {
                // Returns a new array on each call, so callers cannot add or remove entries; the
                // definition objects themselves are shared with this style.
                return _fieldDefinitions.ToArray();
            }
        }

        public bool IsUserSelectable
        {
            get
            {
                return _isUserSelectable;
            }
            set
            {
                _isUserSelectable = value;
            }
        }

        public bool IncludeInSearchIndex
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["IncludeInSearchIndex"],true);
            }
            set
            {
                DynamicSettings["IncludeInSearchIndex"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public StringStringDictionary DynamicSettings
        {
            get
            {
                return _dynamicSettings;
            }
        }

		/// <summary>
		/// Determines the Style visibility, whether hidden or normal.
		/// </summary>
		public WebStyleVisibilityKind VisibilityKind
		{
			get
			{
				return _visibilityKind;
			}
			set
			{
				_visibilityKind = value;
			}
		}

	    public FeatureTypes RequiredFeature
	    {
	        get
	        {
	            // A plain cast, so any int read from the FieldDefs XML maps to a FeatureTypes
	            // value, whether or not that value is named.
	            return ((FeatureTypes) _requiredFeature);
	        }
            set
            {
                _requiredFeature = ((int) value);
            }
	    }

        public bool DontCachePageItem
        {
            get
            {
                return _dontCachePageItem;
            }
            set
            {
                _dontCachePageItem = value;
            }
        }

	    #region DialogWidthType

	    public enum DialogSizeType
        {
            [LocalizableDescription("SR_DialogSizeType_Pixel", typeof(Properties.Resources))]
            Pixel,

            [LocalizableDescription("SR_DialogSizeType_Percentage", typeof(Properties.Resources))]
            Percentage
        }

        public DialogSizeType DialogWidthType
        {
            get
            {
                // The enum is stored as its int. Fallback 0 maps to Pixel, "1" gives Percentage,
                // and any other int is cast without validation.
                return ((DialogSizeType)ConvertHelper.ToInt32(DynamicSettings["DialogWidthType"], 0));
            }
            set
            {
                DynamicSettings["DialogWidthType"] = ((int)value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public int DialogWidthValue
        {
            get
            {
                // Read without validation, so it is only meaningful together with UseDialogWidth
                // and DialogWidthType.
                return ConvertHelper.ToInt32(DynamicSettings["DialogWidthValue"]);
            }
            set
            {
                DynamicSettings["DialogWidthValue"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool UseDialogWidth
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["UseDialogWidth"]);
            }
            set
            {
                DynamicSettings["UseDialogWidth"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region DialogHeightType

        public DialogSizeType DialogHeightType
        {
            get
            {
                return ((DialogSizeType)ConvertHelper.ToInt32(DynamicSettings["DialogHeightType"], 0));
            }
            set
            {
                DynamicSettings["DialogHeightType"] = ((int)value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public int DialogHeightValue
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["DialogHeightValue"]);
            }
            set
            {
                DynamicSettings["DialogHeightValue"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool UseDialogHeight
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["UseDialogHeight"]);
            }
            set
            {
                DynamicSettings["UseDialogHeight"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// This flag and MaxArticleUsageCount are stored as two separate keys; the count is kept
        /// even while the flag is false.
        /// </summary>
        public bool LimitArticleUsageCount
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["LimitArticleUsageCount"]);
            }
            set
            {
                DynamicSettings["LimitArticleUsageCount"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public int MaxArticleUsageCount
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["MaxArticleUsageCount"]);
            }
            set
            {
                DynamicSettings["MaxArticleUsageCount"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string AlternativeDialogCaption
        {
            get
            {
                return DynamicSettings["AlternativeDialogCaption"];
            }
            set
            {
                DynamicSettings["AlternativeDialogCaption"] = value;
            }
        }

        public string RawDefaults
        {
            get
            {
                return DynamicSettings["RawDefaults"];
            }
            set
            {
                DynamicSettings["RawDefaults"] = value;
            }
        }

        public StyleDefault[] Defaults
        {
            get
            {
                // Parses RawDefaults again on every access. Callers that look up several defaults,
                // such as GetDefault in a loop, re-parse the text each time.
                return StyleDefaultHelper.MakeDefaults(StyleDefaultHelper.MakeDefaultLines(RawDefaults));
            }
        }

        public bool UserCanResizeDialog
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["UserCanResizeDialog"],true);
            }
            set
            {
                DynamicSettings["UserCanResizeDialog"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region OverflowYValueType

        public enum OverflowYType
        {
            [LocalizableDescription("SR_OverflowYType_Pixel", typeof(Properties.Resources))]
            Pixel,

            [LocalizableDescription("SR_OverflowYType_Percentage", typeof(Properties.Resources))]
            Percentage
        }

        public OverflowYType OverflowYValueType
        {
            get
            {
                // The settings key is "OverflowYType", not the property name. Stored data uses
                // this key, so renaming it would lose existing values.
                return ((OverflowYType)ConvertHelper.ToInt32(DynamicSettings["OverflowYType"], 0));
            }
            set
            {
                DynamicSettings["OverflowYType"] = ((int)value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public int OverflowYValue
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["OverflowYValue"]);
            }
            set
            {
                DynamicSettings["OverflowYValue"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool UseOverflowYScrolling
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["UseOverflowYScrolling"]);
            }
            set
            {
                DynamicSettings["UseOverflowYScrolling"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region ItemVisualItemPlacementMode

        public bool HideMainLabel
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["HideMainLabel"]);
            }
            set
            {
                DynamicSettings["HideMainLabel"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool NameRequired
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["NameRequired"]);
            }
            set
            {
                DynamicSettings["NameRequired"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool HideHeadlineControl
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["HideHeadlineControl"]);
            }
            set
            {
                DynamicSettings["HideHeadlineControl"] = (value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool RemoveLineAfter
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["RemoveLineAfter"]);
            }
            set
            {
                DynamicSettings["RemoveLineAfter"] = (value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool AllowExpandOnlyOneGroup
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["AllowExpandOnlyOneGroup"]);
            }
            set
            {
                DynamicSettings["AllowExpandOnlyOneGroup"] = (value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public bool IsLruCapable
        {
            get
            {
                return ConvertHelper.ToBoolean(DynamicSettings["IsLruCapable"],true);
            }
            set
            {
                DynamicSettings["IsLruCapable"] = (value).ToString(CultureInfo.InvariantCulture);
            }
        }

        public int NormalOrderPosition
        {
            get
            {
                // This value is the first sort key in CompareTo, so changing it changes where the
                // style sorts among other styles.
                return ConvertHelper.ToInt32(DynamicSettings["NormalOrderPosition"], 0);
            }
            set
            {
                DynamicSettings["NormalOrderPosition"] = (value).ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion


        #endregion

        #region public methods

        #region IComparable

        public int CompareTo(object obj)
        {
            // Any object that is not a WebStyleBase becomes null here and is treated like null, so
            // the result is -1.
            return CompareTo(obj as WebStyleBase);
        }

        public int CompareTo(WebStyleBase other)
        {
            // A null other sorts after this style, so in a mixed list non-null styles come before
            // null.
            if (other == null)
            {
                return -1;
            }

            // Ordering is position first, then ordinal name. Positions 1 and 2 give -1 with no
            // name check; with both at 0, "Alpha" against "beta" compares 'A' (65) with 'b' (98)
            // and is negative, so case matters.
            int cmpOrderPosition = NormalOrderPosition.CompareTo(other.NormalOrderPosition);
            if (cmpOrderPosition == 0)
            {
                return String.CompareOrdinal(_name, other._name);
            }
            else
            {
                return cmpOrderPosition;
            }
        }

        public bool Equals(WebStyleBase other)
        {
            // Two distinct styles with equal NormalOrderPosition and identical names are equal
            // here, even when their IDs differ.
            return CompareTo(other) == 0;
        }

        #endregion

        /// <summary>
        /// loads Style-information from the database and puts them into this style-container object. 
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _name, row["Name"]);
            // Remembering the loaded name is what lets a later rename be detected and propagated
            // by CheckEnsureNamesAdjusted.
            _loadedName = _name;
            DBHelper.ReadField(out _childCategoryInternalName, row["CategoryName"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _isUserSelectable, row["IsUserSelectable"]);
            DBHelper.ReadField(out _includePageItemInRssFeed, row["IncludePageItemInRssFeed"]);
            DBHelper.ReadField(out _defaultViewName, row["DefaultItemTemplateName"]);
            // This column is read only when the row's table has it; otherwise the field keeps its
            // current value. Store writes the column unconditionally.
            if (row.Table.Columns.Contains("IsExplicitInlineEditingStyle"))
            {
                DBHelper.ReadField(out _isExplicitInlineEditingStyle, row["IsExplicitInlineEditingStyle"]);
            }
            string fieldDefs;
            DBHelper.ReadField(out fieldDefs, row["FieldDefs"]);
            // Besides the definitions, this also sets _requiredFeature and _dontCachePageItem from
            // the attributes on the XML root.
            loadFieldDefinitions(fieldDefs);

            string pageItemMetaInfo;
            DBHelper.ReadField(out pageItemMetaInfo, row["PageItemMetaInfo"]);
            // The column holds the enum member's name as text; Enum.Parse throws if the text does
            // not name a member.
            _pageItemMetaInfo =
                ((PageItemMetaInfo)Enum.Parse(typeof(PageItemMetaInfo), pageItemMetaInfo));

            int visibilityKindInt;
            DBHelper.ReadField(out visibilityKindInt, row["Type"]);
            _visibilityKind = ((WebStyleVisibilityKind)visibilityKindInt);

            if (string.IsNullOrEmpty(_childCategoryInternalName))
            {
                _childCategoryInternalName = Layouts.Styles.Articles.WebStyleManager.StandardCategoryName;
            }

			string dynamicSettingsXml;
			DBHelper.ReadField(out dynamicSettingsXml, row["DynamicSettings"]);
			// Replacing the dictionary comes last, so every property backed by DynamicSettings
			// reflects the row only after this line.
			_dynamicSettings = LoadDynamicSettings(dynamicSettingsXml);
		}

        public override void Store(StoreInformation storeInformation)
        {
            // In a read-only project the whole store, including the base class part, is skipped
            // silently.
            if (WebProject.IsReadOnly)
            {
                return;
            }
            base.Store(storeInformation);
        }

        protected override void Store(DataRow row, StoreInformation storeInformation)
        {
            base.Store(row, storeInformation);
            if (String.IsNullOrEmpty(_childCategoryInternalName))
            {
                _childCategoryInternalName = Layouts.Styles.Articles.WebStyleManager.StandardCategoryName;
            }
            row["Name"] = DBHelper.WriteField(_name);
            // A fresh GUID is written on every store, so this column changes with each save even
            // when nothing else does.
            row["UniqueStoreID"] = DBHelper.WriteField(Guid.NewGuid());
            row["CategoryName"] = DBHelper.WriteField(_childCategoryInternalName);
            row["Description"] = DBHelper.WriteField(_description);
            row["PageItemMetaInfo"] = DBHelper.WriteField(_pageItemMetaInfo);
            // The FieldDefs column also carries _requiredFeature and _dontCachePageItem as root
            // attributes, so changing either one only persists through this column.
            row["FieldDefs"] = DBHelper.WriteField(this.storeFieldDefinitions());
            row["IsUserSelectable"] = DBHelper.WriteField(_isUserSelectable);
            row["IncludePageItemInRssFeed"] = DBHelper.WriteField(_includePageItemInRssFeed);
            row["IsExplicitInlineEditingStyle"] = DBHelper.WriteField(_isExplicitInlineEditingStyle);
            row["DefaultItemTemplateName"] = DBHelper.WriteField(_defaultViewName);
            row["DynamicSettings"] = DBHelper.WriteField(StoreDynamicSettings(_dynamicSettings));
            row["Type"] = DBHelper.WriteField((int)(_visibilityKind));
        }

        public WebStyleFieldDefinitionBase GetFieldByPosition(int position)
        {
            // The position is the index in the list, not OrderPosition. 0 gives the first
            // top-level definition, and a negative or too-large value gives null.
            int i = 0;
            foreach (WebStyleFieldDefinitionBase fieldDef in _fieldDefinitions)
            {
                if (i == position)
                {
                    return fieldDef;
                }
                ++i;
            }
            return null;
        }

		public WebStyleFieldDefinitionBase GetFieldByName(string name)
		{
			// Searches only top-level definitions, case-insensitively, and returns the first
			// match; fields inside groups need GetFieldDefinitionsAllFlat.
			return _fieldDefinitions.FirstOrDefault(fieldDef => string.Compare(fieldDef.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
		}

        public void AddFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            if (null != fieldDefinition)
            {
                // A definition without an ID gets one before it is added, so later
                // DeleteFieldDefinition calls can match it by ID.
                if (fieldDefinition.IsEmpty)
                {
                    fieldDefinition.GenerateID();
                }
                // The new definition is placed after the others by count, not by the highest
                // position. After EnsureOrderPositions has numbered three fields 0, 1 and 2, the
                // new one gets 4, and the sort then puts it last.
                fieldDefinition.OrderPosition = _fieldDefinitions.Count + 1;
                _fieldDefinitions.Add(fieldDefinition);

                SortFieldDefinitions();
            }
        }

        public void DeleteFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition)
        {
            // Matching is by ID, so any instance carrying the same ID removes the stored one. Only
            // the top level is searched, and the remaining positions are not renumbered.
            WebStyleFieldDefinitionBase fieldDefinitionToDelete = _fieldDefinitions.FirstOrDefault(
                (fd) =>
                {
                    return fd.ID == fieldDefinition.ID;
                });
            if (null != fieldDefinitionToDelete)
            {
                (_fieldDefinitions).Remove(fieldDefinitionToDelete);
            }
        }

        public void DeleteAllFieldDefinitions()
        {
            _fieldDefinitions.Clear();
        }

        public void SortFieldDefinitions()
        {
            // Sorts by OrderPosition and breaks ties by ordinal name; for example, two fields at 3
            // named "b" and "A" end up as "A", "b".
            _fieldDefinitions.Sort((WebStyleFieldDefinitionBase a, WebStyleFieldDefinitionBase b) =>
            {
                int iOrderPosCompareResult = a.OrderPosition;
                if (iOrderPosCompareResult.CompareTo(b.OrderPosition) == 0)
                {
                    return string.CompareOrdinal(a.Name, b.Name);
                }
                else
                {
                    return a.OrderPosition.CompareTo(b.OrderPosition);
                }
            });
        }


        /// <summary>
        /// This method is called after loading this WebStyle object with (style-) data. This value is loaded <see cref="Name"/> as a copy named <see cref="_loadedName"/> allowing
        /// to rename other references to this style automatically.
        /// </summary>
        public void ResetLoadedName()
        {
            _loadedName = _name;
        }

        public void EnsureOrderPositions()
        {
            // Works on a snapshot of the top-level list and recurses into groups.
            doEnsureOrderPositions(_fieldDefinitions.ToArray());
        }

        private static void doEnsureOrderPositions(IEnumerable<WebStyleFieldDefinitionBase> fields)
        {
            // Renumbers from 0 in list order, and each group's children restart at 0. Top level A,
            // G, B, with G holding x and y, becomes A=0, G=1, B=2 and x=0, y=1.
            int orderPos = 0;
            foreach (WebStyleFieldDefinitionBase fieldDef in fields)
            {
                fieldDef.OrderPosition = (orderPos);
                ++orderPos;

                WebStyleFieldDefinitionStyleGroup webStyleFieldDefinitionStyleGroupPaneForChildren = fieldDef as WebStyleFieldDefinitionStyleGroup;
                if (webStyleFieldDefinitionStyleGroupPaneForChildren != null)
                {
                    IList<WebStyleFieldDefinitionBase> children = webStyleFieldDefinitionStyleGroupPaneForChildren.GetChildren();
                    if (children != null && children.Count > 0)
                    {
                        doEnsureOrderPositions(children);
                    }
                }
            }
        }

		public WebStyleFieldDefinitionBase[] GetFieldDefinitionsAllFlat()
		{
			List<WebStyleFieldDefinitionBase> fieldDefinitionsAllFlat = new List<WebStyleFieldDefinitionBase>();
			// Depth-first with each group before its children: A, G (holding x and y), B flattens
			// to A, G, x, y, B.
			doGetFieldDefinitionsAllFlat(fieldDefinitionsAllFlat, _fieldDefinitions.ToArray());
			return fieldDefinitionsAllFlat.ToArray();
		}

		private static void doGetFieldDefinitionsAllFlat(ICollection<WebStyleFieldDefinitionBase> result, IEnumerable<WebStyleFieldDefinitionBase> fieldDefinitions)
		{
			foreach (WebStyleFieldDefinitionBase fd in fieldDefinitions)
			{
				result.Add(fd);

				WebStyleFieldDefinitionStyleGroup webStyleFieldDefinitionStyleGroupPaneForChildren = fd as WebStyleFieldDefinitionStyleGroup;
				if (null != webStyleFieldDefinitionStyleGroupPaneForChildren)
				{
					IList<WebStyleFieldDefinitionBase> children = webStyleFieldDefinitionStyleGroupPaneForChildren.GetChildren();
					if (null != children && children.Count > 0)
					{
						doGetFieldDefinitionsAllFlat(result, children);
					}
				}
			}
		}

        public string GetDefault(string name)
        {
            // The name match ignores case. A missing entry, or one whose Value is null, gives
            // null.
            StyleDefault styleDefault = Defaults.FirstOrDefault(t => String.Equals(t.Name, name, StringComparison.InvariantCultureIgnoreCase));
            if (null != styleDefault)
            {
                return styleDefault.Value?.ToString().TrimIntelligent();
            }
            else
            {
                return null;
            }
        }

        public MyTuple<string, string>[] GetDefaultList(string name)
        {
            string rawDefault = GetDefault(name);
            List<MyTuple<string, string>> result = new List<MyTuple<string, string>>();
            if (!string.IsNullOrEmpty(rawDefault))
            {
                // Entries are separated by "::", and each entry is split into a name and a value
                // at "#". "Title#Hello::Body" gives (Title, Hello) and (Body, ""), and "a#b#c"
                // gives (a, b) because text after a second "#" is ignored.
                string[] defaultTexts = rawDefault.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var defaultText in defaultTexts)
                {
                    // Empty pieces are dropped, so "#x" yields the field name "x" with an empty
                    // value rather than an empty name.
                    var parts = defaultText.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 0)
                    {
                        string fieldName = parts[0].Trim();
                        string defaultValue = (parts.Length > 1) ? parts[1].Trim() : (String.Empty);
                        // Entries whose name is blank after trimming are skipped.
                        if (fieldName.Length > 0)
                        {
                            result.Add(new MyTuple<string, string>(fieldName, defaultValue));
                        }
                    }
                }
            }
            return result.ToArray();
        }

		#region Images

		public void SetCoreLargeImage(Image value)
		{
			setImageToDynamicSettings(value, "largeImage");
		}

		public MemoryStreamImageHolder GetCoreLargeImage()
		{
			return getImageFromDynamicSettings("largeImage");
		}

        public MemoryStreamImageHolder GetLargeImage()
        {
            MemoryStreamImageHolder coreLargeImage = GetCoreLargeImage();
            // The subclass default is used only when no image is stored or the stored text is
            // empty.
            return coreLargeImage ?? GetDefaultLargeImage();
        }

        protected abstract MemoryStreamImageHolder GetDefaultLargeImage();

		private MemoryStreamImageHolder getImageFromDynamicSettings(string key)
		{
			if (DynamicSettings.ContainsKey(key))
			{
				// Stored as Base64 text that may contain line breaks; Convert.FromBase64String
				// ignores whitespace, so the text decodes as written.
				string base64String = DynamicSettings[key];
				if (!string.IsNullOrEmpty(base64String))
				{
					return new MemoryStreamImageHolder(Convert.FromBase64String(base64String));
				}
				return null;
			}
			return null;
		}

		private void setImageToDynamicSettings(Image image, string key)
		{
			if (image == null)
			{
				// Clearing the image stores null under the key, which getImageFromDynamicSettings
				// treats like a missing image.
				DynamicSettings[key] = null;
			}
			else
			{
				using (var ms = new MemoryStream())
				{
					// The image is always re-encoded as PNG, whatever format it had, and then
					// rewound so the whole stream is read into the byte array.
					image.Save(ms, ImageFormat.Png);
					ms.Seek(0, SeekOrigin.Begin);
					byte[] imageBytes = new byte[ms.Length];
					ms.Read(imageBytes, 0, imageBytes.Length);
					string base64String = Convert.ToBase64String(imageBytes, Base64FormattingOptions.InsertLineBreaks);
					DynamicSettings[key] = base64String;
				}
			}
		}

		public abstract object Clone(StoreInformation storeInformation, WebProject destinationProject);

		#endregion

		#endregion

		#region private methods

		#region Loading

		private void loadFieldDefinitions(string values)
        {
            XmlDocument doc = new XmlDocument();
            // The text is cleaned of characters that XML cannot hold before parsing, and then read
            // from a root element named styles.
            doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
            XmlNode stylesNode = doc.SelectSingleNode("/styles");
            if (stylesNode != null && stylesNode.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _requiredFeature, stylesNode.Attributes["requiredFeature"]);
                XmlHelper.ReadAttribute(out _dontCachePageItem, stylesNode.Attributes["dontCachePageItem"]);
            }
            XmlNodeList xmlNodes = doc.SelectNodes("/styles/style");
            if (xmlNodes != null)
            {
                foreach (XmlNode xmlNode in xmlNodes)
                {
                    if (null != xmlNode && xmlNode.Attributes != null)
                    {
                        string fieldType;
                        XmlHelper.ReadAttribute(out fieldType, xmlNode.Attributes["type"]);
                        StyleFieldType styleFieldType = WebStyleFieldDefinitionBase.ConvertXmlAttributeStringToFieldType(fieldType);
                        // Each style element's type attribute selects the StyleFieldType, whose
                        // information attribute creates a definition bound to this style; the
                        // definition then reads its own values from the element.
                        WebStyleFieldDefinitionBase fieldDef = StyleFieldTypeInformationAttribute.Get(styleFieldType).CreateWebStyleFieldDefinitionInstance(this);
                        fieldDef.LoadValues(xmlNode);
                        // Appends to _fieldDefinitions as it stands; the list is not cleared
                        // first.
                        _fieldDefinitions.Add(fieldDef);
                    }
                }
            }
            // Uses the definitions' default comparison, not the order-then-name comparison of
            // SortFieldDefinitions, and runs before positions are made to rise.
            _fieldDefinitions.Sort();
            ensureOrderPositionsSet();
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            // Copying from itself would only re-assign the same values, so that case is skipped.
            if (source != this)
            {
                var baseStyle = source as WebStyleBase;
                if (baseStyle != null)
                {
                    _name = baseStyle._name;
                    _loadedName = baseStyle._loadedName;
                    _childCategoryInternalName = baseStyle._childCategoryInternalName;
                    _description = baseStyle._description;
                    _includePageItemInRssFeed = baseStyle._includePageItemInRssFeed;
                    _isExplicitInlineEditingStyle = baseStyle._isExplicitInlineEditingStyle;
                    _defaultViewName = baseStyle._defaultViewName;
                    _pageItemMetaInfo = baseStyle._pageItemMetaInfo;
                    _isUserSelectable = baseStyle._isUserSelectable;
                    _visibilityKind = baseStyle._visibilityKind;
                    _requiredFeature = baseStyle._requiredFeature;
                    _dontCachePageItem = baseStyle._dontCachePageItem;


                    // The copy gets its own settings dictionary, so later setting changes on
                    // either style stay separate.
                    _dynamicSettings = new StringStringDictionary(baseStyle._dynamicSettings);
                    // A new list that holds the same definition objects, so adding or removing
                    // entries is independent, but editing a definition affects both styles.
                    _fieldDefinitions = new List<WebStyleFieldDefinitionBase>(baseStyle._fieldDefinitions);
                }
            }
        }

        /// <summary>
        /// Forces the top-level field positions to rise strictly in list order. A position not
        /// above the one before it is bumped to the previous one plus one. For example, 1, 1, 3
        /// becomes 1, 2, 3, and 2, 0 becomes 2, 3. Each real change is logged; the corrected
        /// positions are saved on the next store, which always writes all field definitions.
        /// </summary>
        private void ensureOrderPositionsSet()
        {
            // Starting at -1 keeps a first position of 0 or above unchanged and lifts a negative
            // one to 0; for example, a first position of -3 becomes 0.
            int previousOrderPosition = -1;
            foreach (WebStyleFieldDefinitionBase fieldDef in _fieldDefinitions)
            {
                int currentOrderPosition = fieldDef.OrderPosition;
                if (currentOrderPosition <= previousOrderPosition)
                {
                    int correctOrderPosition = previousOrderPosition + 1;
                    if (fieldDef.OrderPosition != correctOrderPosition)
                    {
                        LogCentral.Current.LogInfo(string.Format("Adjusting field def's (ID {0}) order position from {1} to {2}.", fieldDef.ID, currentOrderPosition, correctOrderPosition));
                        fieldDef.OrderPosition = correctOrderPosition;
                    }
                    previousOrderPosition = correctOrderPosition;
                }
                else
                {
                    previousOrderPosition = currentOrderPosition;
                }
            }
        }

        #endregion

        #region Storing

        private string storeFieldDefinitions()
        {
            XmlDocument doc = XmlHelper.CreateDocument();

            XmlElement stylesElement = doc.CreateElement("styles");
            doc.AppendChild(stylesElement);
            // These two root attributes are what loadFieldDefinitions reads back into
            // _requiredFeature and _dontCachePageItem.
            stylesElement.SetAttribute("requiredFeature", Convert.ToString(_requiredFeature));
            stylesElement.SetAttribute("dontCachePageItem", Convert.ToString(_dontCachePageItem));

            // Only top-level definitions get their own style element, written in current list
            // order.
            foreach (WebStyleFieldDefinitionBase fieldDef in _fieldDefinitions)
            {
                XmlElement styleElement = doc.CreateElement("style");
                fieldDef.StoreValues(styleElement);
                stylesElement.AppendChild(styleElement);
            }
            return doc.OuterXml;
        }

        #endregion

        #region names adjustment

        protected void CheckEnsureNamesAdjusted()
        {
            // Runs only for a style that was loaded and whose name has since changed in more than
            // letter case. A new style, or a rename from "news" to "News", does nothing here.
            if (!String.IsNullOrEmpty(_loadedName) && String.Compare(_name, _loadedName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                // The style's own project and its widgets project are both updated. A null widgets
                // project is skipped.
                List<WebProject> rOfProjects = new List<WebProject>()
                {
                    WebProject,
                    WebProject.WidgetsWebProject,
                };
                foreach (WebProject webProject in rOfProjects)
                {
                    if (null != webProject)
                    {
                        // Renaming "News" to "Press" moves every page item whose Style is "News"
                        // to "Press" in each project.
                        webProject.DataQuerier.ExecuteNonQuery(
                            @"UPDATE [PageItem] 
								SET [Style]=@NewStyleName 
								WHERE [Style]=@OldStyleName",
                                webProject.DataQuerier.CreateParameterCollection(webProject.DataQuerier.CreateParameter("@NewStyleName", _name),
																					webProject.DataQuerier.CreateParameter("@OldStyleName", _loadedName)),
                            new DataCacheInformation("PageItem"));

						var templateLinks = webProject.SettingsTemplateLink.TemplateLinks;
						if (templateLinks != null)
						{
							foreach (var templateLink in templateLinks)
							{
								doAdjustNameTemplate(templateLink.GetTemplateProject().TemplateXmlDocument);
							}
						}
                        // The widgets template project is adjusted for each project as well as the
                        // linked template projects.
                        doAdjustNameTemplate(webProject.TemplateProjectsManager.GetWidgetsTemplateProject().TemplateXmlDocument);
                    }
                }
                // Updating the loaded name makes a repeat call do nothing until the next rename.
                _loadedName = _name;
            }
        }

        private void doAdjustNameTemplate(XmlNode doc)
        {
            // The path is relative to the node passed in and matches only direct children of items
            // that have an articlestyle attribute.
            XmlNodeList nodeList = doc.SelectNodes("template/items/*[@articlestyle]");
            if (nodeList != null)
            {
                foreach (XmlElement xmlElement in nodeList)
                {
                    // This comparison is ordinal and case-sensitive, unlike the rename check in
                    // CheckEnsureNamesAdjusted, which ignores case.
                    if (string.Equals(xmlElement.GetAttribute("articlestyle"), _loadedName, StringComparison.Ordinal))
                    {
                        xmlElement.SetAttribute("articlestyle", _name);
                    }
                }
            }
        }
        #endregion

        public bool IsAllowedForArea(string areaName)
        {
            if (areaName == null) throw new ArgumentNullException("areaName");
            if (areaName.Length <= 0) throw new ArgumentException("areaName");
            string[] allowedAreaNames = AllowedAreaNames;
            // A style without any allowed areas is allowed in every area.
            if (allowedAreaNames == null||allowedAreaNames.Length<=0)
            {
                return true;
            }
            // The match ignores case: with "Main;Side" stored, "main" gives true and "Footer"
            // gives false.
            return allowedAreaNames.Any(a => string.Compare(areaName, a, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        #endregion

    }
}
