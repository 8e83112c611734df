/*
 * Represents a page item that holds database rows as XML text in its FieldValues column. Load
 * keeps that text raw in _rawItems, and the first read of Items parses it into WebDatabaseItem
 * objects and also reloads the style. StoreFieldValues writes the raw text back unchanged while it
 * is still unparsed; once parsed, it rebuilds the XML from the items. Store refreshes the
 * searchable Index from all items before the base store runs. The style is cached in
 * _databaseStyle and can be re-fetched through SelfLoadStyle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases
{
	public class WebDatabase : WebPageItem
	{
		private class ItemSorter : IComparer<WebDatabaseItem>
		{
			public int Compare(WebDatabaseItem x, WebDatabaseItem y)
			{
				// Orders ascending by OrderPosition; only SortItems uses it.
				return x.OrderPosition.CompareTo(y.OrderPosition);
			}
		}

		private WebDatabaseStyle _databaseStyle;

		private WebDatabaseItemCollection _items;
		/// <summary>
		/// Unparsed FieldValues XML. A non-empty value means _items is not yet current.
		/// </summary>
		private string _rawItems;

		public WebDatabase(WebProject webProject)
			: base(PageItemType.Database, webProject)
		{
		}

		public WebDatabase(WebPage parentPage)
			: base(PageItemType.Database, parentPage)
		{
		}

		public string GridTemplateName
		{
			get
			{
				// Another name for StyleName; both read and write the same value.
				return this.StyleName;
			}
			internal set
			{
				this.StyleName = value;
			}
		}

		public WebDatabaseStyle DatabaseStyle
		{
			get
			{
				return _databaseStyle;
			}
			internal set
			{
				_databaseStyle = value;
			}
		}

		public WebDatabaseItemCollection Items
		{
			get
			{
				if (!string.IsNullOrEmpty(this._rawItems))
				{
					string rawItems = this._rawItems;
					// Cleared before parsing, so the XML is parsed only once and StoreFieldValues
					// then serializes the parsed items instead of the old text.
					this._rawItems = null;
					this.LoadFieldValues(rawItems);
				}
				return _items ?? (_items = new WebDatabaseItemCollection());
			}
		}

		public override object Clone(StoreInformation storeInformation)
		{
			WebDatabase result = new WebDatabase(WebProject);
			result.CopyFrom(this, storeInformation);
			return result;
		}

		public override void Load(DataRow row)
		{
			base.Load(row);

			// Only the raw text is kept here; parsing waits until Items is first read.
			DBHelper.ReadField(out _rawItems, row["FieldValues"]);
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			row["FieldValues"] = DBHelper.WriteField(StoreFieldValues());
		}

		public override void Store(StoreInformation storeInformation)
		{
			if (WebProject.IsReadOnly)
			{
				return;
			}

			// Index is recomputed before base.Store, so the stored row carries the current item
			// values.
			UpdateCalculatedFields(storeInformation);
			base.Store(storeInformation);
		}

		public void ReloadItems()
		{
			if (IsEmpty)
			{
				return;
			}

			if (_items != null)
			{
				// Existing items are dropped, and the reread text is parsed into a fresh
				// collection on the next Items access. If no row is found, the collection stays
				// empty and _rawItems keeps its earlier value.
				_items.Clear();
			}

			DataRow row = WebProject.DataQuerier.ExecuteRow(
				string.Format(@"SELECT * 
 						FROM [PageItem]
						WHERE [ID]={0}", ID), new DataCacheInformation("PageItem"));
			if (row != null)
			{
				DBHelper.ReadField(out _rawItems, row["FieldValues"]);
			}
		}

		protected override WebStyleBase GetElementStyle()
		{
			return DatabaseStyle;
		}

		public override void Validate()
		{
			base.Validate();

			// The begin/end order is checked only when both dates are valid; an unset bound skips
			// the check.
			if (DateTimeHelper.IsDateValid(this.ActiveBegin) && DateTimeHelper.IsDateValid(this.ActiveEnd))
			{
				if (ActiveBegin > ActiveEnd)
				{
					throw new ValidationException(Properties.Resources.Str_WebPage_ValidationBeginMustBeBeforeTheValidationEnd);
				}
			}

			// Passes this item's ID so that its own ObjectID is not counted as a conflict.
			if (WebProject.PageItemManager.IsPageItemObjectIDInUse(this.ObjectID, ID))
			{
				throw new ValidationException(Properties.Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
			}

			// An empty ObjectID is allowed; only a non-empty one must pass the format check.
			if (!string.IsNullOrEmpty(this.ObjectID) 	&& !ProducerStringHelper.IsValidObjectID(this.ObjectID))
			{
				throw new ValidationException(Properties.Resources.Str_WebDatabase_TheSpecifiedObjectIDIsInvalid);
			}
		}

		public WebDatabaseStyle GetStyle()
		{
			// Looked up once and cached; SelfLoadStyle overwrites the cache with a fresh lookup.
			return _databaseStyle ?? (_databaseStyle = DoGetStyle());
		}

		private WebDatabaseStyle DoGetStyle(WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			return WebProject.StyleManager.GetDatabaseStyleByName(StyleName, lookupKind);
		}

		public WebDatabaseStyle SelfLoadStyle()
		{
			return SelfLoadStyle(WebStyleLookupKind.Bubble);
		}

		private WebDatabaseStyle SelfLoadStyle(WebStyleLookupKind lookupKind)
		{
			this._databaseStyle = DoGetStyle(lookupKind);
			return _databaseStyle;
		}

		public override void UpdateCalculatedFields(StoreInformation storeInformation)
		{
			base.UpdateCalculatedFields(storeInformation);

			// Keys of the first item are added once, each followed by its value. Later items add
			// values only. Two items {A=1,B=2} and {A=3,B=4} give "A 1 B 2 3 4 ".
			Index = string.Empty;

			bool first = true;
			// Rows still held as raw text are parsed first, so they are indexed too.
			if (this.Items != null)
			{
				foreach (WebDatabaseItem item in this._items)
				{
					foreach (string key in item.Values.Keys)
					{
						if (first)
						{
							Index += key + @" ";
						}
						Index += Convert.ToString(item.Values[key]) + @" ";
					}

					first = false;
				}
			}
		}

		public override string CalcExcerpt()
		{
			string result = base.CalcExcerpt();

			result += Index + @" ";

			if (this._items != null)
			{
				// Reads _items directly, so rows not yet parsed add nothing beyond what Index
				// already holds.
				result = _items.Aggregate(result, (current1, item) => item.Values.Keys.Cast<string>().Aggregate(current1, (current, key) => current + Convert.ToString(item.Values[key]) + @" "));
			}

			return result;
		}

		public void AddItem(WebDatabaseItem item)
		{
			if (_items == null)
			{
				_items = new WebDatabaseItemCollection();
			}
			// Goes through Items, so pending raw text is parsed first and the new item joins the
			// parsed rows rather than being overwritten by them.
			Items.Add(item);
		}

		public void RemoveItem(WebDatabaseItem item)
		{
			if (_items == null)
			{
				throw new Exception(@"Items must be present.");
			}
			// Uses _items directly without parsing pending raw text, and throws if no collection
			// exists yet.
			_items.Remove(item);
		}

		public override WebAssetCollection GetReferredAssets(StoreInformation storeInformation)
		{
			WebAssetCollection assets = new WebAssetCollection();

			foreach (WebDatabaseItem item in Items)
			{
				foreach (string fieldName in item.ElementValues.Keys)
				{
					// Non-string values become null content.
					string content = item.ElementValues[fieldName] as string;
					WebPageItemImageController.GetReferedAssets(WebProject, ref assets, content, WebPageItemImageController.AssetGetMode.All);
				}
			}

			return assets;
		}

		public override WebAssetCollection GetReferredFileAndImageAssets(StoreInformation storeInformation)
		{
			WebAssetCollection assets = new WebAssetCollection();

			foreach (WebDatabaseItem item in Items)
			{
				foreach (string fieldName in item.ElementValues.Keys)
				{
					string content = item.ElementValues[fieldName] as string;
					WebPageItemImageController.GetReferedAssets(WebProject, ref assets, content, WebPageItemImageController.AssetGetMode.Images | WebPageItemImageController.AssetGetMode.Files);
				}
			}

			return assets;
		}

        public void SortItems()
        {
            if (this._items != null)
            {
                // Sorts only rows that are already parsed; pending raw text is not parsed here.
                this._items.Sort(new ItemSorter());
            }
        }

		private void LoadFieldValues(string values)
		{
			_items = new WebDatabaseItemCollection();

			XmlDocument doc = XmlHelper.CreateDocument();
			// Invalid XML characters are removed first, so LoadXml can parse the stored text.
			doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));
			XmlNodeList rowNodeList = doc.SelectNodes(@"/table/row");
			if (rowNodeList != null)
			{
				foreach (XmlNode rowNode in rowNodeList)
				{
					WebDatabaseItem item = new WebDatabaseItem(this);
					item.LoadValues(rowNode);
					_items.Add(item);
				}
			}
			// Parsing also refreshes the cached style, replacing any style set earlier.
			SelfLoadStyle();

			// Uses the collection's default ordering, not ItemSorter.
			_items.Sort();
		}

		private string StoreFieldValues()
		{
			if (!string.IsNullOrEmpty(_rawItems))
			{
				// Unparsed text is returned as read, so a load and store with no access to Items
				// writes the same text back.
				return _rawItems;
			}

			XmlDocument doc = XmlHelper.CreateDocument();
			XmlElement tableNode = doc.CreateElement(@"table");
			doc.AppendChild(tableNode);

			if (_items != null)
			{
				foreach (WebDatabaseItem item in _items)
				{
					XmlElement rowNode = doc.CreateElement(@"row");
					item.StoreValues(rowNode);
					tableNode.AppendChild(rowNode);
				}
			}

			// With no items this is an empty table element.
			return doc.OuterXml;
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			if (ReferenceEquals(source, this))
			{
				return;
			}

			WebDatabase wdb = source as WebDatabase;
			if (wdb != null)
			{
				this._rawItems = wdb._rawItems;
				// The style object is shared with the source, not copied.
				this._databaseStyle = wdb._databaseStyle;
				this._items = new WebDatabaseItemCollection();
				if (wdb._items != null)
				{
					foreach (var item in wdb._items)
					{
						WebDatabaseItem databaseItem = item.Clone(storeInformation) as WebDatabaseItem;
						if (databaseItem != null)
						{
							// Each cloned row is re-pointed to this database, so copies do not
							// refer back to the source.
							databaseItem.Database = this;
							_items.Add(databaseItem);
						}
					}
				}
			}
		}

	}

	public class WebDatabaseCollection : System.Collections.Generic.List<WebDatabase>
	{

	}
}
