using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases
{
	/// <summary>
	/// Implements the functionality for a database item on a web page.
	/// </summary>
	public class WebDatabaseItem : WebEntityBase, IDynamicDialogPartProvider, ICloneableExtended, IOrderPosition, IComparable, IComparable<WebDatabaseItem>, IEquatable<WebDatabaseItem>, ISimpleNameValueStorage
	{
		WebDatabase _database;
		int _id;
		StringObjectDictionary _values = new StringObjectDictionary();
		int _orderPosition;

		/// <summary>
		/// Creates an instance of WebDatabaseItem.
		/// </summary>
        public WebDatabaseItem(WebDatabase database)
			: base(database.WebProject)
		{
			_database = database;
		}

		/// <summary>
		/// Gets the page object that contains this item.
		/// </summary>
        public WebPage Page
		{
			get
			{
				if (_database != null)
					return _database.Page;
				else
					return null;
			}
		}
		
		/// <summary>
		/// Determines whether the object is empty (new) or not.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return (_id <= 0);
			}
		}

		/// <summary>
		/// Gets or sets the database object that has this item.
		/// </summary>
		public WebDatabase Database
		{
			get { return _database; }
			set
			{
				_database = value;
				// Throws for a null database because the ID is read from it.
				DatabaseID = value.ID;
			}
		}

		/// <summary>
		/// Gets the ID of the containing database page item.
		/// </summary>
		public int DatabaseID { get; private set; }

		/// <summary>
		/// Gets the ID of the database item object.
		/// </summary>
		public int ID
		{
			get { return _id; }
		}

		/// <summary>
		/// Gets the dictionary of values for the item.
		/// </summary>
        public StringObjectDictionary Values
		{
			get { return _values; }
		}

		#region '*** IComparable ***'

		/// <summary>
		/// The IComparable interface implementation.
		/// </summary>
		/// <param name="obj">One object to compare.</param>
		/// <returns>The comparision value (1, 0, -1).</returns>
		public int CompareTo(object obj)
		{
			return CompareTo(obj as WebDatabaseItem);
		}

		/// <summary>
		/// The IComparable interface implementation.
		/// </summary>
		/// <param name="other">One object to compare.</param>
		/// <returns>The comparision value (1, 0, -1).</returns>
		public int CompareTo(WebDatabaseItem other)
		{
			// A null other sorts after this item; CompareTo(object) also lands here for any
			// non-WebDatabaseItem argument.
			if (other == null)
				return -1;

			// Items with equal IDs count as equal before any sort setting is read, so Equals
			// (which delegates here) means "same ID", not "same values".
			Int32 result = _id.CompareTo(other._id);
			if (result == 0)
			{
				return 0;
			}

			// Reads the style on every comparison, so sorting a list calls GetStyle once per pair.
			var databaseStyle = Database.GetStyle();

			if (databaseStyle.SortType == DatabaseSortType.Manually)
			{
				// Manual order compares only the stored order positions; two items with the same
				// position and different IDs compare as 0.
				return _orderPosition.CompareTo(other._orderPosition);
			}
			else
			{
				var sortBy = databaseStyle.SortBy.Trim();
                // A blank or whitespace-only SortBy falls back to the first style field; a name
                // with no matching field throws instead.
                var field = string.IsNullOrEmpty(sortBy) ? getStyleFieldByPosition(0) : getStyleFieldByName(sortBy);

			    return doCompareColumn(other, field);
			}
		}

		#endregion

		#region '*** IDynamicDialogPartProvider ***'
			
		/// <summary>
		/// See <see cref="NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider"/> for more information.
		/// </summary>
        /// <summary>
        /// The named settings of the database the item belongs to.
        /// </summary>
        public NorvoFen.CommonInterfaces.StringStringDictionary DynamicSettings
		{
			get { return _database.DynamicSettings; }
		}

		/// <summary>
		/// See <see cref="NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider"/> for more information.
		/// </summary>
        public NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.WebStyleBase ElementStyle
		{
			get { return _database.GetStyle(); }
		}

		/// <summary>
		/// See <see cref="NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider"/> for more information.
		/// </summary>
		public StringObjectDictionary ElementValues
		{
			get { return _values; }
		}

		/// <summary>
		/// See <see cref="NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc.IDynamicDialogPartProvider"/> for more information.
		/// </summary>
        public Common.WebPageItem PageItem
		{
			get { return _database; }
		}

		#endregion

		#region '*** IEquatable ***'

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this instance.</param>
		/// <returns>true if the current object is equal to the other parameter; otherwise, false.</returns>
		public bool Equals(WebDatabaseItem other)
		{
			return CompareTo(other) == 0;
		}

		#endregion

		#region '*** IOrderPosition ***'

		/// <summary>
		/// Gets or sets the order position of the webobject inside a page or database.
		/// </summary>
		public int OrderPosition
		{
			get
			{
				return _orderPosition;
			}
			set
			{
				_orderPosition = value;
			}
		}

		public void StoreOrderPosition(OrderPositionStoreInformation information) => StoreOrderPosition(information.PostExecuteCallback, information.AsynchronousMode, information.UserValue);

		/// <summary>
		/// Updates the order position of the item to the database.
		/// </summary>
		/// <param name="postExecuteCallback">The callback to call after the invalidation has taken place. Same parameters as this method, but without information parameter.</param>
		/// <param name="asynchronousMode">Tells if the invalidatinon is asynchronous or not and always performs async. way.</param>
		/// <param name="outputInformation">Extra information for the method.</param>
		public void StoreOrderPosition(object postExecuteCallback, AsynchronousMode asynchronousMode, object outputInformation)
		{
		    OrderPositionHelper.SafeStoreOrderPosition(postExecuteCallback, asynchronousMode, outputInformation, delegate
		    {
		        Store((StoreInformation) outputInformation);
		    });
		}

		#endregion

		#region '*** WebObjectBase ***'

		/// <summary>
		/// Stores the changes of the page item to the data storage of the application, or to the file system.
		/// </summary>
        /// <param name="storeInformation">See NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base.WebObjectBase.Store(StoreInformation) for more information.</param>
		public override void Store(StoreInformation storeInformation)
		{
            if (WebProject.IsReadOnly)
                return;

			base.Store(storeInformation);

			// Checked after base.Store has run, so the base part is already stored when this
			// throws.
			if (_database == null)
				throw new NullReferenceException();

			// A new item is added to its database before it gets an ID; until the ID is set it
			// still counts as empty.
			if (IsEmpty)
			{
				Database.AddItem(this);
				// IDs come from a random number rather than a counter, so they carry no creation
				// order.
				_id = RandomHelper.GetNextRandomNumber();
            }

		}

		/// <summary>
		/// Deletes the item from the database.
		/// </summary>
		/// <param name="storeInformation">See NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base.WebObjectBase.Store(StoreInformation) for more information.</param>
		public override void Delete(StoreInformation storeInformation)
		{
            if (WebProject.IsReadOnly)
                return;

			base.Delete(storeInformation);

			Database.RemoveItem(this);
		}

		#endregion

		/// <summary>
		/// Despite the name, this compares by field value; the sign is flipped afterwards for
		/// descending order.
		/// </summary>
		private int ManuallyCompare(WebDatabaseItem other, String columnName, Boolean sortDescending)
		{
		    var field = getStyleFieldByName(columnName);
		    if (field == null)
		    {
                throw new NullReferenceException();
		    }

			int result;
			switch (field.FieldType)
			{
				case StyleFieldType.TextBoxSingleLine:
                case StyleFieldType.TextBoxMultiLine:
                case StyleFieldType.TextBoxMultiLineBR:
                case StyleFieldType.SimpleHtmlWysiwygEditor:
			    case StyleFieldType.Annotation:
				case StyleFieldType.AdvancedHtmlWysiwygEditor:
					// Text-like fields compare ordinal and case-insensitive, so "apple" and
					// "Apple" are equal and the current culture plays no part.
					result = String.Compare(ConvertHelper.ToString(_values[field.Name]), ConvertHelper.ToString(other._values[field.Name]), StringComparison.OrdinalIgnoreCase);
					if (sortDescending)
						result *= -1;
					return result;

				case StyleFieldType.DropDownList:
				case StyleFieldType.ImageSelect:
				case StyleFieldType.UrlSelect:
				case StyleFieldType.Line:
				case StyleFieldType.ImageCategorySelect:
				case StyleFieldType.FormAssetSelect:
					result = String.Compare(ConvertHelper.ToString(_values[field.Name]), ConvertHelper.ToString(other._values[field.Name]), StringComparison.OrdinalIgnoreCase);
					if (sortDescending)
						result *= -1;
					return result;

				case StyleFieldType.CheckBox:
					result = String.Compare(ConvertHelper.ToString(_values[field.Name]), ConvertHelper.ToString(other._values[field.Name]), StringComparison.OrdinalIgnoreCase);
					if (sortDescending)
						result *= -1;
					return result;

				case StyleFieldType.SingleLineUpDown:
					// Numbers are parsed with exponent allowed, so "1e3" sorts as 1000 and after
					// "999".
					result = ConvertHelper.ToDouble(Values[field.Name], NumberStyles.Number | NumberStyles.AllowExponent).CompareTo(ConvertHelper.ToDouble(other.Values[field.Name], NumberStyles.Number | NumberStyles.AllowExponent));
					if (sortDescending)
						result *= -1;
					return result;

				case StyleFieldType.DateTime:
				    try
				    {
                        // Only the date part counts; two values on the same day but at different
                        // times compare as 0.
                        DateTime v1 = ConvertHelper.ToDateTime(Values[field.Name]).Date;
                        DateTime v2 = ConvertHelper.ToDateTime(other.Values[field.Name]).Date;
				        if (DateTimeHelper.IsDateValid(v1) && DateTimeHelper.IsDateValid(v2))
				        {
				            result = v1.CompareTo(v2);
				            if (sortDescending)
				                result *= -1;
				            return result;
				        }
                        // A valid date sorts after an invalid or missing one when ascending, and
                        // before it when descending.
                        if (DateTimeHelper.IsDateValid(v1))
                        {
                            result = 1;
                            if (sortDescending)
                                result *= -1;
                            return result;
                        }
                        if (DateTimeHelper.IsDateValid(v2))
                        {
                            result = -1;
                            if (sortDescending)
                                result *= -1;
                            return result;
                        }
                        result = 0;
                        if (sortDescending)
                            result *= -1;
                        return result;
				    }
				    catch (InvalidCastException ex)
				    {
				        LogCentral.Current.LogInfo("Ignoring InvalidCastException exception.", ex);
				        return 0;
				    }
				default:
					// Any field type not listed here throws, so a new StyleFieldType needs a case
					// here before it can be a sort column.
					throw new Exception(String.Format("Unknown style field type '{0}'.", field.FieldType));
			}
		}

		/// <summary>
		/// Causes the ID of the database item to reset
		/// </summary>
		public void ResetID()
		{
			// After this the item counts as empty again, and the next Store adds it to its
			// database again and gives it a new ID.
			_id = 0;
		}

		#region '*** Protected methods ***'

		/// <summary>
		/// Overrides NorvoFen.LegacyRuntimeBusinessLogic.WebObjectBase.LoadValues(XmlNode).
		/// </summary>
		/// <param name="root">The XmlNode containing the page item's values.</param>
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				// Attributes are read only when present; a missing id leaves the item empty until
				// the next store.
				XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
				XmlHelper.ReadAttribute(out _orderPosition, root.Attributes["orderPosition"]);
			}

			XmlNodeList nodeList = root.SelectNodes("column");
			if (nodeList != null)
				foreach (XmlNode node in nodeList)
				{
					if (node.Attributes != null)
					{
						string name;
						XmlHelper.ReadAttribute(out name, node.Attributes["name"]);
						// A repeated column name keeps the last value read; all values load back
						// as strings whatever type they were stored as.
						_values[name] = node.InnerText;
					}
				}
		}

		/// <summary>
		/// Overrides NorvoFen.LegacyRuntimeBusinessLogic.WebObjectBase.StoreValues(XmlElement).
		/// </summary>
		/// <param name="root">The XmlElement where the page item's values are stored.</param>
		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// Writing XML gives an empty item an ID, so storing twice keeps the same ID from then
			// on.
			if (_id <= 0)
			{
				_id = RandomHelper.GetNextRandomNumber();
			}

			root.SetAttribute("id", ID.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("orderPosition", _orderPosition.ToString(CultureInfo.InvariantCulture));

            foreach (string columnName in _values.Keys)
			{
				if (root.OwnerDocument != null)
				{
					XmlElement element = root.OwnerDocument.CreateElement("column");
					element.SetAttribute("name", columnName);
				    // A null value gives an empty column element.
				    element.InnerText = ConvertToStringIntelli(_values[columnName]);
					root.AppendChild(element);
				}
			}
		}

		private static string ConvertToStringIntelli(object value)
		{
            if (value == null)
                return null;

            if (value is DateTime)
            {
                DateTime dt = ConvertHelper.ToDateTime(value).Date;
                // Dates are written in the current culture's short date pattern with no time, so
                // reading them back depends on the same culture.
                return dt.ToString("d");
            }

		    return ConvertHelper.ToString(value);
		}

	    #endregion

		#region '*** Private methods ***'

        private WebStyleFieldDefinitionBase getStyleFieldByPosition(int columnIndex)
        {
            if (NorvoFen.LegacyRuntimeBase.Model.EmptyHelper.IsNullOrEmpty(Database))
                throw new Exception();
            if (NorvoFen.LegacyRuntimeBase.Model.EmptyHelper.IsNullOrEmpty(Database.DatabaseStyle))
                throw new Exception();
            WebStyleFieldDefinitionBase field = Database.DatabaseStyle.GetFieldByPosition(columnIndex);
            if (field == null)
                throw new Exception();
            return field;
        }

        private WebStyleFieldDefinitionBase getStyleFieldByName(string columnName)
        {
            if (NorvoFen.LegacyRuntimeBase.Model.EmptyHelper.IsNullOrEmpty(Database))
                throw new Exception();
            if (NorvoFen.LegacyRuntimeBase.Model.EmptyHelper.IsNullOrEmpty(Database.DatabaseStyle))
                throw new Exception();
            WebStyleFieldDefinitionBase field = Database.DatabaseStyle.GetFieldByName(columnName);
            if (field == null)
                throw new Exception(string.Format(WebUpgradingResources.DatabaseFieldNotFound, columnName));
            return field;
        }

        private int doCompareColumn(WebDatabaseItem other, WebStyleFieldDefinitionBase field)
        {
            if (field == null)
                throw new ArgumentNullException("field", "Comparing with NULL-pointer field definition object.");

            // A field whose style is not a database style makes this item always compare greater,
            // whatever the other item holds.
            var style = field.Style as WebDatabaseStyle;
            if (style == null)
                return 1;
            if (style.SortType == DatabaseSortType.Manually)
                return _orderPosition.CompareTo(other._orderPosition);
            // Any sort type other than Manually or Descending sorts ascending.
            var isDescending = style.SortType == DatabaseSortType.Descending;
            return ManuallyCompare(other, field.Name, isDescending);
        }
        #endregion


	    /// <summary>
		/// Clones (copies) this object to the other.
		/// </summary>
		/// <param name="source">Source from copy settings.</param>
		/// <param name="storeInformation">Additional store information. If null then nothing is used.</param>
        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			if (this == source)
				return;

			WebDatabaseItem sourceItem = source as WebDatabaseItem;
			if (sourceItem != null)
			{
                // The copy shares the source's database and values are copied into a new
                // dictionary, so later edits to one item's dictionary do not reach the other.
                _database = sourceItem._database;
                DatabaseID = sourceItem.DatabaseID;
				// The clone keeps the source's ID, so it compares and tests equal to the source
				// until ResetID is called.
				_id = sourceItem._id;
				_orderPosition = sourceItem._orderPosition;
				_values = new StringObjectDictionary(sourceItem._values);
			}
		}

        /// <summary>
        /// Implements the ICloneableExtended interface functionality.
        /// </summary>
        public object Clone(StoreInformation storeInformation)
        {
            WebDatabaseItem clone = new WebDatabaseItem(_database);
            clone.CopyFrom(this, storeInformation);
            return clone;
        }
	}
}
