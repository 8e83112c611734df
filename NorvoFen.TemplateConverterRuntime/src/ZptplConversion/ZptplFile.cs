/*
 * Wraps a zptpl XML document loaded once in the constructor. It looks up grid templates under
 * template/grids and item templates under template/items, matching name and type without regard to
 * case in XPath. It also lists the .html and .php files in the templates and templates/pages
 * folders beside the XML file. Each lookup builds a fresh GridTemplate or ItemTemplate and loads
 * it from the matched node.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml;

	internal sealed class ZptplFile
	{
		private readonly string _filePath;

		private readonly XmlDocument _xmlDoc;

		public ZptplFile(string filePath) {
			this._filePath = filePath;
			this._xmlDoc = new System.Xml.XmlDocument();
			// XmlDocument.Load throws if the file is missing or not well-formed XML.
			this._xmlDoc.Load(filePath);
		}

		public string FilePath {
			get {
				return this._filePath;
			}
		}

		public string[] GetTemplateFilePaths() {
			string zptplTemplatesFolderPath= Path.Combine(Path.GetDirectoryName(_filePath),"templates");
			string zptplTemplatesPagesFolderPath= Path.Combine(Path.GetDirectoryName(_filePath),"templates","pages");
			// Union drops duplicate paths. Directory.GetFiles throws DirectoryNotFoundException if
			// either folder is missing.
			return Directory.GetFiles(zptplTemplatesFolderPath, "*.html").Union(Directory.GetFiles(zptplTemplatesFolderPath, "*.php")).Union(Directory.GetFiles(zptplTemplatesPagesFolderPath, "*.html")).Union(Directory.GetFiles(zptplTemplatesPagesFolderPath, "*.php")).ToArray();
		}

		public GridTemplate GetGridTemplate(string name, string type) {
			// translate lowers only ASCII A to Z in the attributes, and the arguments are lowered
			// with ToLowerInvariant. So "NAVIGATION" matches type="Navigation". If several
			// elements match, the first in document order is used.
			var gridElem = _xmlDoc.SelectSingleNode("template/grids/grid[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + toXPathLiteral(name.ToLowerInvariant()) + " and translate(@type, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + toXPathLiteral(type.ToLowerInvariant()) + "]");
			// Returns null when no element matches both name and type.
			if (gridElem == null) { return null; }
			var ret = new GridTemplate();
			ret.Load(gridElem);
			return ret;
		}

		public ItemTemplate GetItemTemplate(string name, string type) {
			var itemElem = _xmlDoc.SelectSingleNode("template/items/item[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + toXPathLiteral(name.ToLowerInvariant()) + " and translate(@type, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + toXPathLiteral(type.ToLowerInvariant()) + "]");
			if (itemElem == null) { return null; }
			var ret = new ItemTemplate();
			ret.Load(itemElem);
			return ret;
		}
		
		/// <summary>
		/// Returns an array typed as IEnumerable, which is empty when no item has the given type.
		/// </summary>
		public IEnumerable<ItemTemplate> GetItemTemplates(string type) {
			var itemElems = _xmlDoc.SelectNodes("template/items/item[translate(@type, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')=" + toXPathLiteral(type.ToLowerInvariant()) + "]");
			var ret= new List<ItemTemplate>();
			if (itemElems != null) {
				foreach (XmlElement itemElem in itemElems) {
					var item= new ItemTemplate();
					item.Load(itemElem);
					ret.Add(item);
				}
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Picks whichever quote the value lacks. When both kinds occur, the value is split on
		/// single quotes and rejoined with concat. For example, it's "x" becomes concat('it', "'",
		/// 's "x"').
		/// </summary>
		private static string toXPathLiteral(string value) {
			if (!value.Contains("'")) { return "'" + value + "'"; }
			if (!value.Contains("\"")) { return "\"" + value + "\""; }
			return "concat('" + value.Replace("'", "', \"'\", '") + "')";
		}
	}
}
