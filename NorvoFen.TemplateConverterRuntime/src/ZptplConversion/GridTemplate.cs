/*
 * Holds one grid template read from an XML node. Load copies a fixed set of child elements into
 * private strings and maps the "type" text to a GridTemplateType. Every markup getter passes its
 * stored raw string through SyntaxConverter.Convert in the Html context each time it is read, so
 * nothing is cached. Name and Type return what Load stored. Before Load runs, every string field
 * is null and Type is Unknown.
 */
namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion
{
	using System;
	using System.Xml;
	using NorvoFen.ToolsConverterRuntime.Tools;
	
	
	internal sealed class GridTemplate
	{
		/// <summary>
		/// Unknown is the fallback when the "type" text matches none of the recognized words.
		/// </summary>
		public enum GridTemplateType {
			Unknown,
			Area,
			Navigation,
			WebArticleOverview,
			Toc,
			Database,
			Form
		}

		/// <summary>
		/// Each markup field below holds the raw text of one child element exactly as Load read it.
		/// Conversion to Html syntax happens only in the matching public getter.
		/// </summary>
		private string _columnEndCode;

		private string _columnSeparatorCode;

		private string _columnStartCode;

		/// <summary>
		/// Load reads this value, but no member of this class exposes it.
		/// </summary>
		private string _description;

		private string _emptyGridCode;

		private string _endCode;

		private string _name;

		private string _paragraphColumnEndCode;

		private string _paragraphColumnStartCode;

		private string _paragraphEndCode;

		private string _paragraphStartCode;

		private string _row1EndCode;

		private string _row1StartCode;

		private string _row2EndCode;

		private string _row2StartCode;

		private string _rowSeparatorCode;

		private string _startCode;

		/// <summary>
		/// Stays at the default Unknown until Load has mapped the "type" element.
		/// </summary>
		private GridTemplateType _type;

		public GridTemplateType Type {
			get {
				return _type;
			}
		}

		public string Name {
			get {
				return _name;
			}
		}

		/// <summary>
		/// Each read runs the conversion again on the raw text. A caller that needs the value
		/// several times may keep the result.
		/// </summary>
		public string StartCode {
			get {
				return SyntaxConverter.Convert(_startCode, SyntaxConverterContext.Html);
			}
		}

		public string EndCode {
			get {
				return SyntaxConverter.Convert(_endCode, SyntaxConverterContext.Html);
			}
		}

		public string Row1StartCode {
			get {
				return SyntaxConverter.Convert(_row1StartCode, SyntaxConverterContext.Html);
			}
		}

		public string Row1EndCode {
			get {
				return SyntaxConverter.Convert(_row1EndCode, SyntaxConverterContext.Html);
			}
		}

		public string RowSeparatorCode {
			get {
				return SyntaxConverter.Convert(_rowSeparatorCode, SyntaxConverterContext.Html);
			}
		}

		public string Row2StartCode {
			get {
				return SyntaxConverter.Convert(_row2StartCode, SyntaxConverterContext.Html);
			}
		}

		public string Row2EndCode {
			get {
				return SyntaxConverter.Convert(_row2EndCode, SyntaxConverterContext.Html);
			}
		}

		public string ColumnStartCode {
			get {
				return SyntaxConverter.Convert(_columnStartCode, SyntaxConverterContext.Html);
			}
		}

		public string ColumnEndCode {
			get {
				return SyntaxConverter.Convert(_columnEndCode, SyntaxConverterContext.Html);
			}
		}

		public string ColumnSeparatorCode {
			get {
				return SyntaxConverter.Convert(_columnSeparatorCode, SyntaxConverterContext.Html);
			}
		}

		public string EmptyGridCode {
			get {
				return SyntaxConverter.Convert(_emptyGridCode, SyntaxConverterContext.Html);
			}
		}

		public string ParagraphStartCode {
			get {
				return SyntaxConverter.Convert(_paragraphStartCode, SyntaxConverterContext.Html);
			}
		}

		public string ParagraphEndCode {
			get {
				return SyntaxConverter.Convert(_paragraphEndCode, SyntaxConverterContext.Html);
			}
		}

		public string ParagraphColumnStartCode {
			get {
				return SyntaxConverter.Convert(_paragraphColumnStartCode, SyntaxConverterContext.Html);
			}
		}

		public string ParagraphColumnEndCode {
			get {
				return SyntaxConverter.Convert(_paragraphColumnEndCode, SyntaxConverterContext.Html);
			}
		}

		/// <summary>
		/// The name and type elements are read with NotEmpty, and all others with AllowEmpty.
		/// Whatever XmlHelper does on a missing or empty required element therefore decides whether
		/// loading fails. Element names are passed exactly as written, including the mixed-case
		/// paragraph names.
		/// </summary>
		public void Load(XmlNode node) {
			XmlHelper.ReadNode(out _name, node, "name", XmlHelper.ReadType.NotEmpty);
			XmlHelper.ReadNode(out _description, node, "description", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _startCode, node, "start", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _endCode, node, "end", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _row1StartCode, node, "row1start", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _row1EndCode, node, "row1end", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _rowSeparatorCode, node, "rowseparator", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _row2StartCode, node, "row2start", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _row2EndCode, node, "row2end", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _columnStartCode, node, "columnstart", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _columnEndCode, node, "columnend", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _columnSeparatorCode, node, "columnseparator", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _emptyGridCode, node, "empty", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _paragraphStartCode, node, "paragraphStart", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _paragraphEndCode, node, "paragraphEnd", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _paragraphColumnStartCode, node, "paragraphColumnStart", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _paragraphColumnEndCode, node, "paragraphColumnEnd", XmlHelper.ReadType.AllowEmpty);
			string typeStr;
			// The type element is read last, after all markup fields have been filled.
			XmlHelper.ReadNode(out typeStr, node, "type", XmlHelper.ReadType.NotEmpty);
			_type = GetGridTemplateTypeByString(typeStr);
		}

		/// <summary>
		/// Matching ignores case through ToLowerInvariant. For example, "Overview" becomes
		/// "overview" and maps to WebArticleOverview, while "grid" matches no case and returns
		/// Unknown. A null argument throws NullReferenceException at ToLowerInvariant.
		/// </summary>
		private static GridTemplateType GetGridTemplateTypeByString(string str) {
			var ret = GridTemplateType.Unknown;
			switch (str.ToLowerInvariant()) {
				case "area":
					ret = GridTemplateType.Area;
					break;
				case "navigation":
					ret = GridTemplateType.Navigation;
					break;
				case "overview":
					ret = GridTemplateType.WebArticleOverview;
					break;
				case "toc":
					ret = GridTemplateType.Toc;
					break;
				case "database":
					ret = GridTemplateType.Database;
					break;
				case "form":
					ret = GridTemplateType.Form;
					break;
			}
			return ret;
		}
	}
}
