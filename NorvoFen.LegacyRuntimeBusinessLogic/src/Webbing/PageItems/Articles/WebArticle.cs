/*
 * An article page item keeps a template name, an excerpt and a dictionary of named field values.
 * It loads these from a database row and writes them back, storing the field values as a `fields`
 * XML document with CDATA-wrapped `field` entries. Before a store, Store fills in a default item
 * template if none is set and recomputes the excerpt and search index from the article's style.
 * That style comes from ElementStyle when one is assigned, or otherwise is looked up by StyleName
 * in the project's style manager. Validation, copying, cloning and asset collection all work on
 * the same value dictionary.
 */
using System.ComponentModel;
using System.Data;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles
{
	public class WebArticle
		: WebPageItem,
		IDynamicDialogPartProvider
	{
		//
		// Eigenschaftenvariablen
		//
		private string _itemTemplateName;

		/// <summary>
		/// Keyed by field name and returned by both Values and ElementValues. Loading, copying and
		/// AssignElementValues replace it with a new instance rather than clearing it, so
		/// references taken from those getters earlier keep pointing at the old dictionary.
		/// </summary>
		private StringObjectDictionary _values = new StringObjectDictionary();

		private string _excerpt;
		/// <summary>
		/// When set, GetStyle returns it instead of looking a style up by name.
		/// </summary>
		private WebArticleStyle _style;

		//
		// Konstruktoren
		//

		public WebArticle(WebProject webProject)
			: base(PageItemType.Article, webProject)
		{
		}

		public WebArticle(WebPage parentPage)
			: base(PageItemType.Article, parentPage)
		{
		}

		public string ItemTemplateName
		{
			get
			{
				return _itemTemplateName;
			}

			set
			{
				_itemTemplateName = value;
			}
		}

		public StringObjectDictionary Values
		{
			get
			{
				return _values;
			}
		}

		public string Excerpt
		{
			get
			{
				return _excerpt;
			}

			set
			{
				_excerpt = value;
			}
		}

		[Browsable(false),
#pragma warning disable 680
PlaceHoldable(PlaceHoldableKinds.All),
#pragma warning restore 680
Inspectable("Element-Stil", InspectionKind.AlwaysInspected, finalTemplateProject: true)]
		public WebStyleBase ElementStyle
		{
			get
			{
				// Goes through GetStyle, so an assigned style wins over StyleName.
				return GetStyle(WebStyleLookupKind.Bubble);
			}
			internal set
			{
				// A value that is not a WebArticleStyle becomes null, which puts GetStyle back on
				// the name lookup.
				_style = value as WebArticleStyle;
			}
		}

#pragma warning disable 680
		[PlaceHoldable(PlaceHoldableKinds.All),
#pragma warning restore 680
		Inspectable("Werte des Elements", InspectionKind.AlwaysInspected, 1100, finalTemplateProject: true)]
		public StringObjectDictionary ElementValues
		{
			get
			{
				return _values;
			}
		}

#pragma warning disable 680
		[PlaceHoldable(PlaceHoldableKinds.All),
#pragma warning restore 680
		Inspectable("Element-Basisdaten", InspectionKind.AlwaysInspected, finalTemplateProject: true)]
		public WebPageItem PageItem
		{
			get
			{
				// Exposes the item itself so its base data can be inspected as one property.
				return this;
			}
		}




		/// <summary>
		/// Liest die Artikeldaten aus einer DataRow ein.
		/// </summary>
		/// <param name="row">Eine Artikelzeile aus der Datenbank.</param>
		public override void Load(DataRow row)
		{
			base.Load(row);

			// These column names must match the ones written in Store(DataRow, StoreInformation).
			DBHelper.ReadField(out _itemTemplateName, row["ItemTemplate"]);
			DBHelper.ReadField(out _excerpt, row["Excerpt"]);
			string fieldValues;
			DBHelper.ReadField(out fieldValues, row["FieldValues"]);
			// An empty FieldValues column leaves the current dictionary untouched.
			loadFieldValues(fieldValues);
		}

		protected override WebStyleBase GetElementStyle()
		{
			return ElementStyle;
		}

		/// <summary>
		/// Schreibt die Artikeldaten in eine DataRow.
		/// </summary>
		public override void Store(StoreInformation storeInformation)
		{
			// On a read-only project nothing happens: no template defaulting, no recalculation and
			// no write.
			if (!WebProject.IsReadOnly)
			{
				if (string.IsNullOrEmpty(_itemTemplateName))
				{
					// Throws if the style name is empty or the style has no templates, which
					// aborts the store.
					SetDefaultItemTemplate();
				}

				// Runs before base.Store so that the recomputed excerpt and Index are the values
				// that get written.
				UpdateCalculatedFields(storeInformation);

				base.Store(storeInformation);
			}
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);
			row["ItemTemplate"] = DBHelper.WriteField(_itemTemplateName);
			row["Excerpt"] = DBHelper.WriteField(_excerpt);
			// Field values are serialized to XML on every write, and loadFieldValues parses this
			// same format.
			row["FieldValues"] = DBHelper.WriteField(storeFieldValues());
		}

		/// <summary>
		/// Validiert die Mussfelder der Eigenschaft.
		/// </summary>
		/// <exception cref="ValidationException">die Validierung fehlgeschlagen ist</exception>
		public override void Validate()
		{
			base.Validate();

			// The order is only checked when both dates are valid, so an unset date on either side
			// skips the check.
			if (
				DateTimeHelper.IsDateValid(ActiveBegin) &&
				DateTimeHelper.IsDateValid(ActiveEnd) &&
				ActiveBegin > ActiveEnd)
			{
				throw new ValidationException(Resources.Str_WebPage_ValidationBeginMustBeBeforeTheValidationEnd);
			}

			// Passing ID keeps this item from counting as a conflicting user of its own ObjectID.
			if (!string.IsNullOrEmpty(ObjectID) && WebProject.PageItemManager.IsPageItemObjectIDInUse(ObjectID, ID))
			{
				throw new ValidationException(Resources.Str_WebDatabase_PleaseSpecifyAnotherObjectID);
			}

			if (!string.IsNullOrEmpty(ObjectID) && !ProducerStringHelper.IsValidObjectID(ObjectID))
			{
				throw new ValidationException(Resources.Str_WebDatabase_TheSpecifiedObjectIDIsInvalid);
			}
		}

		public WebArticleStyle GetStyle(WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
		{
			if (_style == null)
			{
				// Nothing is cached here, so each call repeats the manager lookup while no style
				// is assigned.
				return WebProject.StyleManager.GetArticleStyleByName(StyleName, lookupKind);
			}
			else
			{
				return _style;
			}
		}




		/// <summary>
		/// Aktualisiert die errechneten Felder.
		/// </summary>
		/// <remarks>Diese Felder können Listen optimieren.
		/// <para>In dieser Methode müssen Sie das Feld Index und das Excerpt aktualisieren.</para></remarks>
		public override void UpdateCalculatedFields(StoreInformation storeInformation)
		{
			base.UpdateCalculatedFields(storeInformation);

			// Both values are rebuilt from scratch, so any excerpt set through Excerpt is
			// overwritten on store.
			_excerpt = string.Empty;
			Index = string.Empty;

			// Index aktualisieren
			bool wantIndex = WebDependencyManager.WantIncludeInIndex(this);
			if (wantIndex)
			{
				// When indexing is wanted, Index starts with the name. For example, the name
				// "News" gives "News " before any field text is added.
				Index += Name + ' ';
			}

			// Den Artikelstil ermitteln
			WebArticleStyle style = WebProject.StyleManager.GetArticleStyleByName(StyleName, WebStyleLookupKind.Bubble);

			// Das Excerpt aktualisieren
			bool excerptCalculated = false;
			if (style != null)
			{
				string formatFieldName = style.PageItemMetaInfoDetails.FormatStringFieldName;
				if (!String.IsNullOrEmpty(formatFieldName))
				{
					// If the style names a format field, that field's value becomes the excerpt.
					_excerpt = ConvertHelper.ToString(_values[formatFieldName]);
					if (!String.IsNullOrEmpty(_excerpt))
					{
						_excerpt = _excerpt.Trim();
					}
					// This flag is set even when the value is empty, which blocks the position-0
					// fallback below.
					excerptCalculated = true;
				}

				_excerpt = doTrimExcerpt(_excerpt);
			}

			// This fallback runs only when the style has no format field and does have field
			// definitions.
			if ((!excerptCalculated) && (style != null) && (style.FieldDefinitions != null) && (style.FieldDefinitions.Length > 0))
			{
				// Auf das Feld vorhandene Feld an der Position 0 zugreifen. Je nach Blasenstil muss es nicht vorhanden sein.
				WebStyleFieldDefinitionBase position0Feld = style.GetFieldByPosition(0);
				if (position0Feld != null)
				{
					// The style's own excerpt text takes precedence over the value of the field at
					// position 0.
					_excerpt = style.Excerpt;

					if (!String.IsNullOrEmpty(_excerpt))
					{
						_excerpt = _excerpt.Trim();
					}

					if (String.IsNullOrEmpty(_excerpt) && !String.IsNullOrEmpty(position0Feld.Name))
					{
						// Used only when the style's excerpt is empty after trimming.
						_excerpt = position0Feld.FormatString(_values[position0Feld.Name], storeInformation);
						if (!String.IsNullOrEmpty(_excerpt))
						{
							_excerpt = _excerpt.Trim();
						}
					}

					_excerpt = doTrimExcerpt(_excerpt);
				}

				// Index aktualisieren
				if (wantIndex)
				{
					string formatFieldName = style.PageItemMetaInfoDetails.FormatStringFieldName;
					if (String.IsNullOrEmpty(formatFieldName))
					{
						// Field text is added to the index only when no format field is
						// configured. Positions that have no field are skipped by the null check.
						for (int i = 0; i <= style.FieldDefinitions.Length; i++)
						{
							WebStyleFieldDefinitionBase feld = style.GetFieldByPosition(i);
							if (feld != null)
							{
								if (!String.IsNullOrEmpty(feld.Name) && feld.IncludeInSearchIndex)
								{
									Index += feld.FormatString(_values[feld.Name], storeInformation) + ' ';
								}
							}
						}
					}
				}
			}
		}

		private static string doTrimExcerpt(string excerpt)
		{
			if (!String.IsNullOrEmpty(excerpt))
			{
				// Markup is removed before whitespace is normalized. Carriage returns, line feeds
				// and tabs become spaces, then runs of whitespace collapse to one space and the
				// ends are trimmed.
				excerpt = excerpt.StripHtmlTags();
				excerpt = excerpt.StripHtmlEntities();

				excerpt = excerpt.Replace('\r', ' ');
				excerpt = excerpt.Replace('\n', ' ');
				excerpt = excerpt.Replace('\t', ' ');
				excerpt = excerpt.Replace("  ", " ");
				excerpt = excerpt.Replace("  ", " ");

				// \s{2,} collapses any run of two or more whitespace characters into a single
				// space.
				Regex whiteRegexp = new Regex(@"\s{2,}", RegexOptions.IgnoreCase);
				excerpt = whiteRegexp.Replace(excerpt, " ");
				excerpt = whiteRegexp.Replace(excerpt, " ");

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
		/// Berechnet den Suchtext für den Artikel
		/// </summary>
		public override string CalcExcerpt()
		{
			string text = base.CalcExcerpt();

			// Index and then every field value are appended, each followed by a space. A null
			// value contributes only the space.
			text += Index + ' ';

			return _values.Keys.Cast<string>().Aggregate(text, (current, key) => current + (_values[key] + " "));
		}

		/// <summary>
		/// Setzt ein vorhandenes Template als ItemTemplateName.
		/// </summary>
		/// <returns>Aktuelle Objektinstanz</returns>
		public WebArticle SetDefaultItemTemplate()
		{
			if (string.IsNullOrEmpty(StyleName))
			{
				// A style name is required before any templates can be resolved.
				throw new Exception("Stilname ist leer.");
			}

			// Template lesen
			string[] templates = WebProject.TemplateProjectsManager.GetIntersectItemTemplatesNames(WebProject, this);

			if (templates == null || templates.Length <= 0)
			{
				throw new ApplicationException(string.Format(Resources.Str_WebArticle_NoViewsAreAssociatedWithTheArticleStyle, StyleName));
			}

			// The style's declared default template; "Standard" is tried when this is empty.
			string desiredDefaultName = GetStyle(WebStyleLookupKind.Bubble).DefaultItemTemplateName;

			// Fest vorgeschriebene Defaultwert existiert nicht ? "Standard" versuchen.
			if (String.IsNullOrEmpty(desiredDefaultName))
			{
				desiredDefaultName = "Standard";
			}

			bool hit = false;
			foreach (string template in templates)
			{
				// The comparison ignores case, but the stored name keeps the casing from the
				// template list.
				if (String.Compare(template, desiredDefaultName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					_itemTemplateName = template;
					hit = true;
					break;
				}
			}

			if (!hit)
			{
				// When no template matches, the first one in the list is used.
				ItemTemplateName = templates[0];
			}

			return this;
		}

		/// <summary>
		/// Kopiert die Eigenschaftswerte von einem Objekt in eine bestehne <see cref="WebArticle"/>-Eigenschaft.
		/// Original- und Kopie-Eigenschaften dürfen nicht dasselbe sein.
		/// </summary>
		/// <param name="source">Das kopierte Objekt.</param>
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);

			// Gegencheck - wenn ja, nicht kopieren, da sie dasselbe sind!
			if (source != this)
			{
				WebArticle sourceT = source as WebArticle;
				if (sourceT != null)
				{
					_itemTemplateName = sourceT._itemTemplateName;
					_excerpt = sourceT._excerpt;

					// A new dictionary instance is built from the source's values instead of
					// sharing the source's instance.
					_values = new StringObjectDictionary(sourceT._values);
				}
			}
		}

		public override WebAssetCollection GetReferredAssets(StoreInformation storeInformation)
		{
			WebAssetCollection result = new WebAssetCollection();

			foreach (string key in ElementValues.Keys)
			{
				// A non-string value becomes null through the as cast and is passed on as null.
				string v = ElementValues[key] as string;
				// Every field adds to the same result collection.
				WebPageItemImageController.GetReferedAssets(WebProject, ref result, v, WebPageItemImageController.AssetGetMode.All);
			}
			return result;
		}

		public override WebAssetCollection GetReferredFileAndImageAssets(StoreInformation storeInformation)
		{
			WebAssetCollection result = new WebAssetCollection();

			foreach (string key in ElementValues.Keys)
			{
				string v = ElementValues[key] as string;
				// Works like GetReferredAssets but asks only for image and file assets.
				WebPageItemImageController.GetReferedAssets(WebProject, ref result, v, WebPageItemImageController.AssetGetMode.Images | WebPageItemImageController.AssetGetMode.Files);
			}
			return result;
		}

		private void loadFieldValues(string values)
		{
			if (!string.IsNullOrEmpty(values))
			{
				XmlDocument xml = new XmlDocument();
				// A null resolver stops the parser from resolving external entities or DTDs.
				xml.XmlResolver = null;

				// CleanInvalidXmlCharacters dient zur Unterdrückung folgender Exception: 
				// To be XML well formed, there must be a root tag.
				xml.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

				XmlNodeList nodeList = xml.SelectNodes("/fields/field");
				if (nodeList != null)
				{
					// The dictionary is replaced, not merged, so fields missing from the XML are
					// dropped.
					_values = new StringObjectDictionary();

					foreach (XmlNode node in nodeList)
					{
						if (node.Attributes != null)
						{
							// If two fields share a name, the later one's text wins.
							_values[node.Attributes["name"].Value] = ProducerStringHelper.CheckUnescapeForNestedCDataSection(node.InnerText);
						}
					}
				}
			}
		}

		private string storeFieldValues()
		{

			XmlDocument xml = XmlHelper.CreateDocument();

			XmlElement valuesNode = xml.CreateElement("fields");
			xml.AppendChild(valuesNode);

			foreach (string key in _values.Keys)
			{
				// Empty keys are not written, so they disappear after a store and reload.
				if (!String.IsNullOrEmpty(key))
				{
					XmlElement attrNode = xml.CreateElement("field");
					attrNode.SetAttribute("name", key);

					// Values pass through ConvertHelper.ToString, so a non-string value comes back
					// as a string after a reload.
					attrNode.AppendChild(xml.CreateCDataSection(ProducerStringHelper.CheckEscapeForNestedCDataSection(ConvertHelper.ToString(_values[key]))));
					valuesNode.AppendChild(attrNode);
				}
			}

			return xml.OuterXml;
		}

		internal void AssignElementValues(StringObjectDictionary values)
		{
			// The caller's dictionary instance is not kept; a new one is built from its entries.
			_values = new StringObjectDictionary(values);
		}

		public override object Clone(StoreInformation storeInformation)
		{
			// The clone is created with the project constructor and then filled through CopyFrom.
			WebArticle result = new WebArticle(WebProject);
			result.CopyFrom(this, storeInformation);

			return result;
		}
	}
}
