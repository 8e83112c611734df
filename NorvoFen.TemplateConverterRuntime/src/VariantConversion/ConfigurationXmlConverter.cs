/*
 * Reads a layout configuration XML file and writes JSON from it in two shapes, one for variants
 * and one for the layout. ConvertForVariants parses the XML and walks /layout/categories/category
 * down through group and item elements, building nested JObjects. It also copies the hasSimpleMode
 * attribute into settings and collects the font preset names. ConvertForLayout keeps the remaining
 * /layout attributes, adds empty assets and attributes arrays, and refuses to overwrite an
 * existing layout.json, so it must run before anything else writes that file. Both entry points
 * log a message and return without writing anything when the XML file does not exist.
 */
using Newtonsoft.Json.Linq;

using System;
using System.IO;
using System.Text;
using System.Xml;

using NorvoFen.ToolsConverterRuntime.Tools;

using ZetaShortPaths;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion
{
	internal static class ConfigurationXmlConverter
	{

		/// <summary>
		/// Writes variants.json into the given folder and replaces any existing file of that name;
		/// no directory is created here, so the folder must already exist.
		/// </summary>
		public static void ConvertForVariants(string configurationXmlFilePath, string variantsOutputFolderPath)
		{
			if (File.Exists(configurationXmlFilePath))
			{
				var json = doConvertXmlToJsonForVariants(XmlHelper.CreateXmlDocumentFromString(File.ReadAllText(configurationXmlFilePath, Encoding.UTF8)));

				File.WriteAllText(Path.Combine(variantsOutputFolderPath, "variants.json"), json, Encoding.UTF8);
			}
			else
			{
				NorvoFen.ToolsConverterRuntime.Tools.Log.Instance.Info("Konfigurationsdatei '{0}' existiert nicht. Überspringe.", configurationXmlFilePath);
			}
		}

		private static string doConvertXmlToJsonForVariants(XmlDocument doc)
		{
			var result = new JObject();

			#region settings

			var settings = new JObject();
			// Only the hasSimpleMode attribute, compared case-insensitively, is copied into
			// settings; the layout conversion below takes every other /layout attribute except
			// isAutomatic and id.
			SmartJson.AddAttributesAsProperties(doc.SelectSingleNode("/layout"), settings,
				name => name.EqualsNoCase("hasSimpleMode"));
			result.Add(new JProperty("settings", settings));

			#endregion

			#region categories

			var categories = new JArray();

			// A document without categories still gets a "categories" property, holding an empty
			// array.
			var categoryNodes = doc.SelectNodes("/layout/categories/category");

			if (categoryNodes != null)
			{
				foreach (XmlNode categoryNode in categoryNodes)
				{
					categories.Add(doConvertCategoryNode(categoryNode));
				}
			}

			result.Add(new JProperty("categories", categories));

			#endregion

			#region fonts

			var fonts = new JArray();

			var fontNodes = doc.SelectNodes("/layout/presets/fonts/font");

			if (fontNodes != null)
			{
				foreach (XmlNode fontNode in fontNodes)
				{
					// Each font contributes only its name attribute, in document order.
					fonts.Add(XmlHelper.ReadAttributeValue(fontNode, "name"));
				}

				result.Add(new JProperty("fonts", fonts));
			}

			#endregion

			return result.AsString();
		}

		/// <summary>
		/// Builds one category object. Visibility and name appear only when they are non-empty, and
		/// groups holds each direct child group element as converted by doConvertGroup.
		/// </summary>
		private static JObject doConvertCategoryNode(XmlNode categoryNode)
		{
			var category = new JObject();
			var visibility = XmlHelper.ReadAttributeValue(categoryNode, "visibility");

			if (!string.IsNullOrEmpty(visibility))
				category.Add(new JProperty("visibility", visibility));

			var name = XmlHelper.ReadAttributeValue(categoryNode, "name");

			if (!string.IsNullOrEmpty(name))
				category.Add(new JProperty("name", name));

			// The relative XPath "group" matches only direct children of this category, not deeper
			// descendants.
			var groupNodes = categoryNode.SelectNodes("group");

			if (groupNodes != null)
			{
				var groups = new JArray();

				foreach (XmlNode groupNode in groupNodes)
				{
					groups.Add(doConvertGroup(groupNode));
				}

				category.Add(new JProperty("groups", groups));
			}

			return category;
		}

		/// <summary>
		/// Builds one group object in the same way as a category: optional visibility and name,
		/// then items from the direct child item elements, each converted by doConvertItem.
		/// </summary>
		private static JObject doConvertGroup(XmlNode groupNode)
		{
			var group = new JObject();
			var visibility = XmlHelper.ReadAttributeValue(groupNode, "visibility");

			if (!string.IsNullOrEmpty(visibility))
				group.Add(new JProperty("visibility", visibility));

			var name = XmlHelper.ReadAttributeValue(groupNode, "name");

			if (!string.IsNullOrEmpty(name))
				group.Add(new JProperty("name", name));

			var itemNodes = groupNode.SelectNodes("item");

			if (itemNodes != null)
			{
				var items = new JArray();

				foreach (XmlNode itemNode in itemNodes)
				{
					items.Add(doConvertItem(itemNode));
				}

				group.Add(new JProperty("items", items));
			}

			return group;
		}

		/// <summary>
		/// Builds one item object. An item with a non-empty linkToUniqueID is written as a link to
		/// a data source and carries only that key plus the optional attributes below. Any other
		/// item always gets uniqueID, name and editorType, even when those attributes are empty or
		/// absent.
		/// </summary>
		private static JObject doConvertItem(XmlNode itemNode)
		{
			var item = new JObject();
			var linkToUniqueID = XmlHelper.ReadAttributeValue(itemNode, "linkToUniqueID");

			// Vorlage verlinkt zu einer Datenquelle.
			if (!string.IsNullOrEmpty(linkToUniqueID))
			{
				item = new JObject();
				item.Add(new JProperty("linkToUniqueID", linkToUniqueID));
			}
			else
			{
				item = new JObject();
				item.Add(new JProperty("uniqueID", XmlHelper.ReadAttributeValue(itemNode, "uniqueID")));

				var name = XmlHelper.ReadAttributeValue(itemNode, "name");

				item.Add(new JProperty("name", name));

				item.Add(new JProperty("editorType", XmlHelper.ReadAttributeValue(itemNode, "editorType")));
			}

			// The formula, visibility, widthUniqueID and heightUniqueID attributes are added to
			// both kinds of item, but only when non-empty.
			var formula = XmlHelper.ReadAttributeValue(itemNode, "formula");

			if (!string.IsNullOrEmpty(formula))
			{
				item.Add(new JProperty("formula", formula));
			}

			var visibility = XmlHelper.ReadAttributeValue(itemNode, "visibility");

			if (!string.IsNullOrEmpty(visibility))
				item.Add(new JProperty("visibility", visibility));

			// Breite und Höhe übernehmen.
			var widthUniqueID = XmlHelper.ReadAttributeValue(itemNode, "widthUniqueID");
			var heightUniqueID = XmlHelper.ReadAttributeValue(itemNode, "heightUniqueID");

			if (!string.IsNullOrEmpty(widthUniqueID))
				item.Add(new JProperty("widthUniqueID", widthUniqueID));

			if (!string.IsNullOrEmpty(heightUniqueID))
				item.Add(new JProperty("heightUniqueID", heightUniqueID));

			var entryNodes = itemNode.SelectNodes("listEntries/entry");

			// Unlike groups and items, listEntries is left out entirely when the item has no
			// entries.
			if (entryNodes != null && entryNodes.Count > 0)
			{
				var listEntries = new JArray();

				foreach (XmlNode entryNode in entryNodes)
				{
					// Each entry becomes a one-property object keyed by its name. For example,
					// <entry name="small" value="..."/> yields {"small": ...}, where the value
					// first passes through JsonHelper.GetRealTypedForJson.
					listEntries.Add(new JObject(new JProperty(XmlHelper.ReadAttributeValue(entryNode, "name"), JsonHelper.GetRealTypedForJson(XmlHelper.ReadAttributeValue(entryNode, "value")))));
				}

				item.Add("listEntries", listEntries);
			}

			return item;
		}

		/// <summary>
		/// Writes layout.json into the output folder and throws rather than overwrite an existing
		/// one. Callers must therefore order their conversions, or empty the folder, before calling
		/// this.
		/// </summary>
		public static void ConvertForLayout(string configurationXmlFilePath, string outputFolderPath)
		{
			if (File.Exists(configurationXmlFilePath))
			{
				var json = doConvertXmlToJsonForLayout(XmlHelper.CreateXmlDocumentFromString(File.ReadAllText(configurationXmlFilePath, Encoding.UTF8)));

				var layoutJsonFilePath = Path.Combine(outputFolderPath, "layout.json");

				// The existence check runs after the XML has been read and parsed, so a broken
				// configuration file fails before this check is reached.
				if (File.Exists(layoutJsonFilePath))
					throw new Exception("Datei 'layout.json' ist bereits vorhanden. Aufruf-Reihenfolge ändern (oder Ziel-Ordner zuvor leeren)!");

				File.WriteAllText(layoutJsonFilePath, json, Encoding.UTF8);
			}
			else
			{
				NorvoFen.ToolsConverterRuntime.Tools.Log.Instance.Info("Konfigurationsdatei '{0}' existiert nicht. Überspringe.", configurationXmlFilePath);
			}
		}

		private static string doConvertXmlToJsonForLayout(XmlNode doc)
		{
			var result = new JObject();

			#region settings

			var settings = new JObject();
			// settings receives every /layout attribute except hasSimpleMode, isAutomatic and id,
			// each compared case-insensitively.
			SmartJson.AddAttributesAsProperties(doc.SelectSingleNode("/layout"), settings,
				name => !name.EqualsNoCase("hasSimpleMode") && !name.EqualsNoCase("isAutomatic") && !name.EqualsNoCase("id"));
			result.Add(new JProperty("settings", settings));

			#endregion

			// The layout always starts with empty assets and attributes arrays.
			result.Add(new JProperty("assets", new JArray()));
			result.Add(new JProperty("attributes", new JArray()));

			return result.AsString();
		}

	}
}
