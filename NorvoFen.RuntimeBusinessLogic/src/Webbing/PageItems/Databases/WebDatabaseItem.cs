/*
 * Represents one row of a page's database element: a dictionary of column values keyed by style
 * field name, plus an ID and a manual order position. LoadValues and StoreValues persist the item
 * to XML. Store and Delete register or unregister it with its owning WebDatabase, and Store
 * assigns a random ID the first time. Ordering comes from the owning database's WebDatabaseStyle:
 * equal IDs compare as zero, Manually uses OrderPosition, and otherwise the SortBy column, or the
 * first field when SortBy is blank, is compared according to its field type. Equality is defined
 * through that comparison, and cloning goes through CopyFrom.
 */
using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ICloneableExtended = Ralvenor.EnterpriseLibrary.Common.ICloneableExtended;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using NorvoFenHtmlCompressor;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases
{
    public class WebDatabaseItem : WebEntityBase, IDynamicDialogPartProvider,
                                   ICloneableExtended, IOrderPosition, IComparable,
                                   IComparable<WebDatabaseItem>, IEquatable<WebDatabaseItem>, ISimpleNameValueStorage
    {
        private WebDatabase _database;
        /// <summary>
        /// Zero or negative means the item has no ID yet (see IsEmpty); Store and StoreValues then
        /// draw a random one.
        /// </summary>
        private int _id;
        /// <summary>
        /// Position used when the style's SortType is Manually; it is read from and written to the
        /// orderPosition XML attribute.
        /// </summary>
        private int _orderPosition;

        /// <summary>
        /// Column values keyed by style field name; values loaded from XML are strings, which is
        /// why comparisons pass them through ConvertHelper.
        /// </summary>
        private StringObjectDictionary _values = new StringObjectDictionary();

        /// <summary>
        /// Passes the database's project to the base class; DatabaseID is not set here and stays 0
        /// until the Database setter or CopyFrom assigns it.
        /// </summary>
        public WebDatabaseItem(WebDatabase database)
            : base(database.WebProject)
        {
            _database = database;
        }

        public WebPage Page
        {
            get
            {
                // Returns null instead of throwing when no database is attached.
                if (_database != null)
                {
                    return _database.Page;
                }

                return null;
            }
        }

        public override bool IsEmpty
        {
            // An item counts as empty until it has a positive ID; ResetID returns it to this
            // state.
            get { return _id <= 0; }
        }

        public WebDatabase Database
        {
            get { return _database; }
            // Reads value.ID, so assigning null throws; this keeps DatabaseID in step with the
            // referenced database.
            set
            {
                _database = value;
                DatabaseID = value.ID;
            }
        }

        public int DatabaseID { get; private set; }

        public int ID
        {
            get { return _id; }
        }

        public StringObjectDictionary Values
        {
            // Returns the live dictionary rather than a copy, so callers edit the item's values
            // directly; ElementValues exposes the same instance.
            get { return _values; }
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Any object that is not a WebDatabaseItem becomes null here and so compares as -1.
            return CompareTo(obj as WebDatabaseItem);
        }

        #endregion

        #region IComparable<WebDatabaseItem> Members

        public int CompareTo(WebDatabaseItem other)
        {
            if (other == null)
            {
                return -1;
            }

            // Identical IDs short-circuit to 0 before the style is consulted, so a clone, which
            // copies the ID, compares equal to its source.
            int defaultResult = _id.CompareTo(other._id);
            if (defaultResult == 0)
            {
                return 0;
            }

            WebDatabaseStyle style = Database.GetStyle();
            // Manual sorting ignores column values; for example, positions 3 and 7 give -1, which
            // puts this item first.
            if (style.SortType == DatabaseSortType.Manually)
            {
                return _orderPosition.CompareTo(other._orderPosition);
            }

            // A blank SortBy falls back to the field at position 0; doCompareColumn then rereads
            // the sort type from that field's own style.
            string sortBy = style.SortBy.Trim();
            WebStyleFieldDefinitionBase field = String.IsNullOrEmpty(sortBy) ? getStyleFieldByPosition(0) : getStyleFieldByName(sortBy);
            return doCompareColumn(other, field);
        }

        #endregion

        #region IDynamicDialogPartProvider Members

        public WebStyleBase ElementStyle
        {
            // These three members let a dialog edit the item against the database's style and this
            // item's value dictionary.
            get { return _database.GetStyle(); }
        }

        public StringObjectDictionary ElementValues
        {
            get { return _values; }
        }

        public WebPageItem PageItem
        {
            get { return _database; }
        }

        #endregion

        #region IEquatable<WebDatabaseItem> Members

        public bool Equals(WebDatabaseItem other)
        {
            // Equality follows CompareTo, so two items with different IDs also test equal when
            // their sort keys compare equal, for example the same text in the SortBy column.
            return CompareTo(other) == 0;
        }

        #endregion

        #region IOrderPosition Members

        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        public void StoreOrderPosition(ZetaAsync.OrderPositionStoreInformation information)
        {
            // Hands OrderPositionHelper a delegate that calls Store; the StoreInformation is taken
            // with 'as', so an object of any other type reaches Store as null.
            OrderPositionHelper.SafeStoreOrderPosition(information,
                                                       delegate
                                                           {
                                                               Store(information.StoreInformation as StoreInformation);
                                                               return;
                                                           });
        }

        #endregion

        public override void Store(StoreInformation storeInformation)
        {
            // In a read-only project Store does nothing, including ID assignment.
            if (WebProject.IsReadOnly)
            {
                return;
            }

            base.Store(storeInformation);

            if (_database == null)
            {
                throw new NullReferenceException();
            }

            // On the first store of an empty item, the item is added to the database and then
            // given a random ID, so AddItem runs while the ID is still 0.
            if (IsEmpty)
            {
                Database.AddItem(this);
                _id = RandomHelper.GetNextRandomNumberInt();
            }
        }

        public override void Delete(StoreInformation storeInformation)
        {
            if (WebProject.IsReadOnly)
            {
                return;
            }

            // The base delete runs first, then the item is removed from the owning database
            // through RemoveItem.
            base.Delete(storeInformation);
            Database.RemoveItem(this);
        }

        /// <summary>
        /// Compares the named column's values according to the field's type and negates the result
        /// when sortDescending is set; an unknown column name throws.
        /// </summary>
        private int ManuallyCompare(WebDatabaseItem other, string columnName, bool sortDescending)
        {
            WebStyleFieldDefinitionBase field = getStyleFieldByName(columnName);
            if (field == null)
            {
                throw new NullReferenceException();
            }

            switch (field.FieldType)
            {
                // Text-like fields compare as strings, ordinal and case-insensitive, so "apple"
                // and "Apple" tie.
                case StyleFieldType.TextBoxSingleLine:
                case StyleFieldType.TextBoxMultiLine:
                case StyleFieldType.TextBoxMultiLineBR:
                case StyleFieldType.SimpleHtmlWysiwygEditor:
                case StyleFieldType.Annotation:
                case StyleFieldType.AdvancedHtmlWysiwygEditor:
                    {
                        int result = String.Compare(ConvertHelper.ToString(_values[field.Name]),
                                                    ConvertHelper.ToString(other._values[field.Name]),
                                                    StringComparison.OrdinalIgnoreCase);
                        if (sortDescending)
                        {
                            result = -result;
                        }
                        return result;
                    }

                case StyleFieldType.DateTime:

                    try
                    {
                        // Dates are compared by day only; the time of day is dropped.
                        DateTime dateValue = ConvertHelper.ToDateTime(_values[field.Name]).Date;
                        DateTime dateOtherValue = ConvertHelper.ToDateTime(other.Values[field.Name]).Date;

                        if (DateTimeHelper.IsDateValid(dateValue) && DateTimeHelper.IsDateValid(dateOtherValue))
                        {
                            int result = dateValue.CompareTo(dateOtherValue);
                            if (sortDescending)
                            {
                                result = -result;
                            }
                            return result;
                        }

                        // When only this item's date is valid, it sorts after the other in
                        // ascending order (1) and before it in descending order (-1).
                        if (DateTimeHelper.IsDateValid(dateValue))
                        {
                            int result = 1;
                            if (sortDescending)
                            {
                                result = -result;
                            }
                            return result;
                        }

                        // The mirror case, where only the other date is valid: -1 ascending, 1
                        // descending.
                        if (DateTimeHelper.IsDateValid(dateOtherValue))
                        {
                            int result = -1;
                            if (sortDescending)
                            {
                                result = -result;
                            }
                            return result;
                        }

                        {
                            // both Values are invalid.
                            int result = 0;
                            if (sortDescending)
                            {
                                result = -result;
                            }
                            return result;
                        }
                    }
                    catch (InvalidCastException ex)
                    {
                        // A value that cannot be converted to a date makes the pair compare equal
                        // instead of aborting the sort.
                        LogCentral.Current.LogInfo("Ignoring InvalidCastException exception.", ex);
                        return 0;
                    }

                // Selection-type fields compare by their stored string form, the same way as text
                // fields.
                case StyleFieldType.DropDownList:
                case StyleFieldType.ImageSelect:
                case StyleFieldType.UrlSelect:
                case StyleFieldType.Line:
                case StyleFieldType.ImageCategorySelect:
                case StyleFieldType.FormAssetSelect:
                    {
                        {
                            int result = String.Compare(ConvertHelper.ToString(_values[field.Name]),
                                                        ConvertHelper.ToString(other._values[field.Name]),
                                                        StringComparison.OrdinalIgnoreCase);
                            if (sortDescending)
                            {
                                result = -result;
                            }
                            return result;
                        }
                    }

                // Check boxes also compare by string form, so their order follows the text of the
                // stored value.
                case StyleFieldType.CheckBox:
                    {
                        int result = String.Compare(ConvertHelper.ToString(_values[field.Name]),
                                                    ConvertHelper.ToString(other._values[field.Name]),
                                                    StringComparison.OrdinalIgnoreCase);
                        if (sortDescending)
                        {
                            result = -result;
                        }
                        return result;
                    }

                case StyleFieldType.SingleLineUpDown:
                    {
                        // Both values are converted to double with the Number and AllowExponent
                        // styles, so the order is numeric: 10 sorts after 9, unlike in a string
                        // comparison.
                        int result = ConvertHelper.ToDouble(Values[field.Name], NumberStyles.Number | NumberStyles.AllowExponent).CompareTo(
                            ConvertHelper.ToDouble(other.Values[field.Name], NumberStyles.Number | NumberStyles.AllowExponent));
                        if (sortDescending)
                        {
                            result = -result;
                        }
                        return result;
                    }

                default:
                    // Any field type not listed here throws, so a new StyleFieldType needs a case
                    // before items can be sorted on it.
                    throw new Exception(String.Format("Unknown style field type '{0}'.", field.FieldType));
            }
        }

        public void ResetID()
        {
            // Clearing the ID makes IsEmpty true, so the next Store or StoreValues assigns a fresh
            // random ID.
            _id = 0;
        }

        #region Xml Read/Store

        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);

            if (root.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _id, root.Attributes["id"]);
                XmlHelper.ReadAttribute(out _orderPosition, root.Attributes["orderPosition"]);
            }

            // Each column child adds its text under its name attribute. A later column with the
            // same name overwrites an earlier one, and keys already in the dictionary that are
            // absent from the XML are kept.
            XmlNodeList columnNodes = root.SelectNodes("column");

            if (columnNodes != null)
            {
                foreach (XmlNode columnNode in columnNodes)
                {
                    if (columnNode.Attributes != null)
                    {
                        string name;
                        XmlHelper.ReadAttribute(out name, columnNode.Attributes["name"]);

                        _values[name] = columnNode.InnerText;
                    }
                }
            }
        }

        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);

            // An item without an ID gets a random one here, so the written id attribute and the
            // in-memory ID match.
            if (_id <= 0)
            {
                _id = RandomHelper.GetNextRandomNumberInt();
            }

            // Numbers are written with the invariant culture, so the text does not depend on the
            // current locale.
            root.SetAttribute("id", ID.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("orderPosition", _orderPosition.ToString(CultureInfo.InvariantCulture));

            foreach (string name in _values.Keys)
            {
                // Without an owner document no column elements can be created, and the values are
                // not written.
                if (root.OwnerDocument != null)
                {
                    XmlElement pElement = root.OwnerDocument.CreateElement("column");
                    pElement.SetAttribute("name", name);

                    pElement.InnerText = ConvertToStringIntelli(_values[name]);
                    root.AppendChild(pElement);
                }
            }
        }

        /// <summary>
        /// Dates are written in the current culture's short date pattern without the time, null
        /// stays null, and every other value goes through ConvertHelper.ToString.
        /// </summary>
        private static string ConvertToStringIntelli(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is DateTime)
            {
                DateTime currentDateTime = ((DateTime)value).Date;
                return currentDateTime.ToString("d");
            }

            return ConvertHelper.ToString(value);
        }

        #endregion

        /// <summary>
        /// Resolves a field of the database style by position; throws a plain Exception when the
        /// database, its style or the field is missing.
        /// </summary>
        private WebStyleFieldDefinitionBase getStyleFieldByPosition(int columnIndex)
        {
            if (EmptyHelper.IsNullOrEmpty(Database))
            {
                throw new Exception();
            }

            if (EmptyHelper.IsNullOrEmpty(Database.DatabaseStyle))
            {
                throw new Exception();
            }

            WebStyleFieldDefinitionBase field = Database.DatabaseStyle.GetFieldByPosition(columnIndex);
            if (field == null)
            {
                throw new Exception();
            }

            return field;
        }

        /// <summary>
        /// Makes the same checks as getStyleFieldByPosition, but the not-found message names the
        /// column.
        /// </summary>
        private WebStyleFieldDefinitionBase getStyleFieldByName(string columnName)
        {
            if (EmptyHelper.IsNullOrEmpty(Database))
            {
                throw new Exception();
            }

            if (EmptyHelper.IsNullOrEmpty(Database.DatabaseStyle))
            {
                throw new Exception();
            }

            WebStyleFieldDefinitionBase field = Database.DatabaseStyle.GetFieldByName(columnName);
            if (field == null)
            {
                throw new Exception(string.Format(WebUpgradingResources.DatabaseFieldNotFound, columnName));
            }

            return field;
        }

        /// <summary>
        /// Dispatches on the sort type of the field's own style. A non-database style returns 1,
        /// Manually compares order positions, Descending reverses the column comparison, and any
        /// other sort type compares ascending.
        /// </summary>
        private int doCompareColumn(WebDatabaseItem other, WebStyleFieldDefinitionBase field)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field", "Comparing with NULL-pointer field definition object.");
            }

            var style = field.Style as WebDatabaseStyle;
            if (style == null)
            {
                return 1;
            }

            if (style.SortType == DatabaseSortType.Manually)
            {
                return _orderPosition.CompareTo(other._orderPosition);
            }

            bool sortDescending = (style.SortType == DatabaseSortType.Descending);
            return ManuallyCompare(other, field.Name, sortDescending);
        }

        public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
        {
            base.CopyFrom(source, storeInformation);

            // A self-copy or a source of another type only gets the base copy.
            if (this != source)
            {
                var item = source as WebDatabaseItem;
                if (item != null)
                {
                    _database = item._database;
                    DatabaseID = item.DatabaseID;
                    _id = item._id;
                    _orderPosition = item._orderPosition;
                    // The new dictionary instance is built from the source's values, so adding or
                    // removing keys on one item does not affect the other.
                    _values = new StringObjectDictionary(item._values);
                }
            }
        }

        #region ICloneableExtended Members

        public object Clone(StoreInformation storeInformation)
        {
            // The clone shares the database and copies the ID, so it compares and tests equal to
            // this item until ResetID is called on it.
            var newEntity = new WebDatabaseItem(_database);
            newEntity.CopyFrom(this, storeInformation);

            return newEntity;
        }

        #endregion
    };
}
