/*
 * Models a page item whose records are stored as one XML string in the FieldValues column. Load
 * keeps that string raw, and the first read of Items parses it into WebDatabaseItem objects.
 * StoreVersioned writes the string back unchanged if it was never parsed, and otherwise rebuilds
 * it from the items. Before storing, the item rebuilds its searchable Index from the values of all
 * items. Its grid style is found by name through the project's style manager and cached by
 * SelfLoadStyle.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.Common;
	using System.Runtime.InteropServices;
	using System.Xml;

	using Zeta.EnterpriseLibrary.Common;
	using Zeta.EnterpriseLibrary.Data;
	using Zeta.EnterpriseLibrary.Data.Base;
	using Zeta.EnterpriseLibrary.Data.Caching;
	using Zeta.EnterpriseLibrary.Tools;

	using NorvoFen.RuntimeBase.Code.App;
	using NorvoFen.RuntimeBase.Code.Model;
	using NorvoFen.RuntimeBase.Code.Sys;
	using NorvoFen.RuntimeBase.Code.XmlSerialization;
	using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
	using NorvoFen.RuntimeBusinessLogic.Code.Template;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
	using NorvoFen.RuntimeBusinessLogic.Properties;

	/// <summary />
	[ComVisibleAttribute(true)]
	public class WebDatabase : WebPageItem
	{
		/// <summary>
		/// Unparsed FieldValues XML. A non-empty value means the items are still pending; the Items
		/// getter clears it when it parses.
		/// </summary>
		private string _rawItems;

		/// <summary />
		public string RawItems
		{
			get { return _rawItems; }
		}




		private WebDatabaseStyle _databaseStyle;

		/// <summary />
		public WebDatabaseStyle DatabaseStyle
		{
			get { return _databaseStyle; }
		}


		/// <summary />
		[ProducerScripting]
		public string GridTemplateName
		{
			get { return StyleName; }
		}




		private WebDatabaseItemCollection _items;

		/// <summary />
		[ProducerScripting]
		public WebDatabaseItemCollection Items
		{
			get 
			{
				// Workaround for loading value on demand
				// when first accessed
				if (!string.IsNullOrEmpty(_rawItems))
				{
					// The field is cleared before parsing, so any read of Items during
					// LoadFieldValues does not start parsing a second time.
					string temp = _rawItems;
					_rawItems = null;
					LoadFieldValues(temp);
				}

				// If no XML was pending, this gives an empty collection, so callers always get a
				// collection back.
				if (_items == null)
				{
					_items = new WebDatabaseItemCollection();
				}
				return _items; 
			}
		}


		/// <summary />
		[ProducerScripting]
		public int ItemsCount 
		{ 
			get 
			{ 
				WebDatabaseItemCollection items = this.Items;
				if (items == null)
				{
					return 0;
				}

				return items.Count;
			} 
		}




		/// <summary />
		public WebDatabase(WebProject webProject)
			: base(PageItemType.Database, webProject)
		{
			this._versionInfo = new WebVersionInformation(webProject, AssociatedVersionType.Database);
		}


		/// <summary />
		public WebDatabase(WebPage parentPage)
			: base(PageItemType.Database, parentPage)
		{
			this._versionInfo = new WebVersionInformation(this.WebProject, AssociatedVersionType.Database);
		}


		/// <summary />
		public override object Clone()
		{
			// The clone is built with the project constructor, and CopyFrom then deep-copies the
			// items into it.
			WebDatabase clone = new WebDatabase(this.WebProject);
			clone.CopyFrom(this);

			return clone;
		}


		/// <summary />
		public override void Load(DataRow row)
		{
			base.Load(row);
			// Only the raw XML is kept here; parsing waits until Items is first read.
			DBHelper.ReadField(out _rawItems, row["FieldValues"]);
		}


		/// <summary />
		public override void Store()
		{
			// Recomputing first means the Index is current when the base class stores the item.
			UpdateCalculatedFields();
			base.Store();
		}


		/// <summary />
		public override void StoreVersioned(DataRow versionedRow)
		{
			base.StoreVersioned(versionedRow);
			// If Items was never read, the raw XML is written back as it is, without a parse and
			// rebuild.
			versionedRow["FieldValues"] = DBHelper.WriteField(StoreFieldValues());
		}


		/// <summary />
		public override void CopyAndStoreDeepFrom(WebPageItem sourcePageItem, WebPage newPage)
		{
			// Database-specific state is copied before the base deep copy runs.
			this.CopyFrom(sourcePageItem as WebDatabase);
			base.CopyAndStoreDeepFrom(sourcePageItem, newPage);
		}



		/// <summary />
		public void ReloadItems()
		{
			if (IsEmpty == false)
			{
				// Existing items are dropped and the fresh FieldValues text is kept raw, so the
				// next read of Items parses it again. If no row is found, the items stay cleared.
				if (_items != null)
				{
					_items.Clear();
				}

				// Read FieldValues 
				string sql = string.Format(
@"SELECT * 
 					FROM [{0}]
					WHERE [ID]=@ID",
						GetTableNameFromVersioningVersion(this.VersioningVersion));
				IAdoNetQuerier dataQuerier = this.WebProject.DataQuerier;
				// The table is chosen by the versioning version and the row by ID; the result is
				// cached under the PageItem and PageItemVersion keys.
				DataRow row = dataQuerier.ExecuteRow(sql,
					dataQuerier.CreateParameterCollection(new DbParameter[] { ((IAdoNetParameterCreator)dataQuerier).CreateParameter("@ID", this.ID) }),
					new DataCacheInformation("PageItem", "PageItemVersion"));

				if (row != null)
				{
					DBHelper.ReadField(out _rawItems, row["FieldValues"]);
				}
			}
		}



		/// <summary />
		public override void Validate()
		{
			base.Validate();

			// The order check runs only when both dates are valid, so an unset date on either side
			// passes.
			if ((IsDateValid(this.ActiveBegin)) && (IsDateValid(this.ActiveEnd)) && (ActiveBegin > ActiveEnd))
			{
				throw new ValidationException(Resources.Str_WebPage_ValidationBeginMustBeBeforeTheValidationEnd);
			}

			// This item's own ID is passed, so the check can skip this item's own row.
			if (this.WebProject.PageItemManager.IsPageItemObjectIDInUse(this.ObjectID, this.ID))
			{
				throw new ValidationException(Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
			}

			// An empty ObjectID passes; the format is checked only when one is set.
			if (!string.IsNullOrEmpty(this.ObjectID) && !ProducerStringHelper.IsValidObjectID(this.ObjectID))
			{
				throw new ValidationException(Resources.Str_WebDatabase_TheSpecifiedObjectIDIsInvalid);
			}
		}


		/// <summary />
		public WebDatabaseStyle GetStyle()
		{
			return this.GetStyle(WebStyleLookupKind.Bubble);
		}

		
		/// <summary />
		public WebDatabaseStyle GetStyle(WebStyleLookupKind lookupKind)
		{
			return WebProject.StyleManager.GetDatabaseStyleByName(StyleName, lookupKind);
		}


		/// <summary />
		public WebDatabaseStyle SelfLoadStyle()
		{
			return this.SelfLoadStyle(WebStyleLookupKind.Bubble);
		}


		/// <summary />
		public WebDatabaseStyle SelfLoadStyle(WebStyleLookupKind lookupKind)
		{
			// The result is also kept in _databaseStyle, which DatabaseStyle returns.
			_databaseStyle = this.GetStyle(lookupKind);
			return _databaseStyle;
		}


		/// <summary />
		public WebDatabaseItem GetItemByID(int theID)
		{
			// Only _items is searched, so while raw XML is still pending this returns null.
			if (this._items != null)
			{
				foreach (WebDatabaseItem item in _items)
				{
					if (item.ID == theID)
					{
						return item;
					}
				}
			}
			return null;
		}


		/// <summary />
		public override void UpdateCalculatedFields()
		{
			base.UpdateCalculatedFields();

			// The Index holds the keys of the first item once, then every value of every item,
			// each followed by a space. Items {a:1,b:2} and {a:3,b:4} give "a 1 b 2 3 4 ". Reading
			// Items here forces the parse.
			this.Index = string.Empty;

			bool isFirst = true;
			if (this.Items != null)
			{
				foreach (WebDatabaseItem item in _items)
				{
					foreach (string key in item.Values.Keys)
					{
						if (isFirst)
							Index += key + " ";
						Index += Convert.ToString(item.Values[key]) + " ";
					}
					isFirst = false;
				}
			}
		}


		/// <summary />
		public override string CalcExcerpt()
		{
			string result = base.CalcExcerpt();
            
            // Values therefore appear twice: once through the Index and again in the loop below.
            result += this.Index + " ";

            if (this._items != null)
            {
                foreach (WebDatabaseItem item in _items)
                {
                    foreach (string key in item.Values.Keys)
                    {
                        result += Convert.ToString(item.Values[key]) + " ";
                    }
                }
            }

			return result;
		}

		
		/// <summary>
		/// Adds new Item to the database.
		/// </summary>
		public void AddItem(WebDatabaseItem item)
		{	// Workaround for lazy loading of value
			// Adding goes through Items, so pending raw XML is parsed before the new item is added.
			if (_items == null)
			{
				_items = new WebDatabaseItemCollection();
			}

			this.Items.Add(item);
		}


		/// <summary />
		public void RemoveItem(WebDatabaseItem item)
		{
			// This works on _items directly, so Items must have been read or an item added first.
			_items.Remove(item);
		}



		/// <summary />	
		public override WebAssetCollection GetReferredAssets(VersioningVersion versioningVersion)
		{
			WebAssetCollection referedAssets = new WebAssetCollection();

			// Reading Items forces the parse. Values that are not strings reach
			// ProcessGetReferedAssets as null.
			foreach (WebDatabaseItem item in this.Items)
			{
				foreach (string key in item.ElementValues.Keys)
				{
					string originalValue = item.ElementValues[key] as string;
					ProcessGetReferedAssets(ref referedAssets, originalValue, versioningVersion, false);
				}
			}

			return referedAssets;
		}


		/// <summary />	
		public override WebAssetCollection GetReferredFileAndImageAssets(VersioningVersion versioningVersion)
		{
			WebAssetCollection referedFileAndImageAssets = new WebAssetCollection();

			foreach (WebDatabaseItem item in this.Items)
			{
				foreach (string key in item.ElementValues.Keys)
				{
					string originalValue = item.ElementValues[key] as string;
					// This differs from GetReferredAssets only in passing true, which narrows the
					// result to file and image assets.
					ProcessGetReferedAssets(ref referedFileAndImageAssets, originalValue, versioningVersion, true);
				}
			}

			return referedFileAndImageAssets;
		}



		/// <summary />
		private class ItemSorter : IComparer
		{
			/// <summary />
			public int Compare(object x, object y)
			{
				WebDatabaseItem temp1 = x as WebDatabaseItem;
				WebDatabaseItem temp2 = y as WebDatabaseItem;

				// Sorts items by OrderPosition, ascending. LoadFieldValues uses the items' default
				// comparison instead.
				return temp1.OrderPosition.CompareTo(temp2.OrderPosition);
			}
		}


		/// <summary />
		public void SortItems()
		{
			if (this._items != null)
			{
				this._items.Sort(new ItemSorter());
			}
		}


		/// <summary />
		public string RawFieldValuesXml
		{
			get
			{
				// Reads the PageItem table directly on each access, ignoring the versioning
				// version, and returns null if no row matches.
				const string SQL_READFIELDVALUES = 
@"SELECT [FieldValues]
					FROM [PageItem] 
					WHERE [ID]=@ID";

					IAdoNetQuerier dataQuerier = this.WebProject.DataQuerier;
				DataRow row = dataQuerier.ExecuteRow(SQL_READFIELDVALUES,
					dataQuerier.CreateParameterCollection(new DbParameter[] { ((IAdoNetParameterCreator)dataQuerier).CreateParameter("@ID", this.ID) }),
					new DataCacheInformation("PageItem"));

				if (row == null)
				{
					return null;
				}

				string valueXml;
				DBHelper.ReadField(out valueXml, row["FieldValues"]);

				return valueXml;
			}
		}




		private void LoadFieldValues(string values)
		{
			_items = new WebDatabaseItemCollection();

			// Invalid XML characters are removed first, so LoadXml does not reject the stored
			// text. The expected shape is a table root holding one row element for each item.
			string safeValues = NorvoFenXmlHelper.CleanInvalidXmlCharacters(values);

			XmlDocument xml = XmlHelper.CreateDocument();
			xml.LoadXml(safeValues);

			XmlNodeList rowNodes = xml.SelectNodes("/table/row");
			if (rowNodes != null)
			{
				foreach (XmlNode rowNode in rowNodes)
				{
					WebDatabaseItem newItem = new WebDatabaseItem(this);
					newItem.LoadValues(rowNode);
					_items.Add(newItem);
				}
			}

			// The style is loaded after the items are built and before they are sorted.
			SelfLoadStyle();
			_items.Sort();
		}


		/// <summary />
		private string StoreFieldValues()
		{
			if (!string.IsNullOrEmpty(_rawItems))
			{
				// Pending raw XML is returned verbatim, so unread items keep their stored form.
				return _rawItems;
			}

			// Writes one row element under table for each item; with no items this gives an empty
			// table element.
			XmlDocument document = XmlHelper.CreateDocument();
			XmlElement table = document.CreateElement("table");
			document.AppendChild(table);

			if (this._items != null)
			{
				foreach (WebDatabaseItem item in this._items)
				{
					XmlElement row = document.CreateElement("row");
					item.StoreValues(row);

					table.AppendChild(row);
				}
			}

			return document.OuterXml;
		}


		/// <summary />
		public override void CopyFrom(DBObjectBase source)
		{
			base.CopyFrom(source);

			// Without this guard, copying onto itself would replace _items with an empty
			// collection before reading it, and every item would be lost.
			if (object.ReferenceEquals(source, this) == false)
			{
				WebDatabase sourceDB = source as WebDatabase;
				if (sourceDB != null)
				{
					this._rawItems = sourceDB._rawItems;
					this._databaseStyle = sourceDB._databaseStyle;

					this._items = new WebDatabaseItemCollection();
					if (sourceDB._items != null)
					{
						foreach (WebDatabaseItem item in sourceDB._items)
						{
							WebDatabaseItem clone = item.Clone() as WebDatabaseItem;
							if (clone != null)
							{
								// Each clone is pointed back at this database rather than at the
								// source.
								clone.Database = this;
								this._items.Add(clone);
							}
						}
					}
				}
			}
		}


		/// <summary />
		public override string NameForScript
		{
			get
			{
				return "CurrentDatabase";
			}
		}


		/// <summary />
		public override string AlternativeNameForScript
		{
			get
			{
				return "CurrentArticle";
			}
		}


		/// <summary />
		public override string XmlTypeName
		{
			// GetType returns the runtime type, so a subclass reports its own name.
			get { return base.GetType().Name; }
		}


	}
}
