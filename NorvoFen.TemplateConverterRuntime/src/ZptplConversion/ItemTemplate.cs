/*
 * Holds one item template read from an XML node. Load fills name, required page file type, article
 * style, description, text and empty markup, and maps the type text to an ItemTemplateType.
 * TextCode and EmptyItemCode run SyntaxConverter.Convert in the Html context on every read. The
 * other properties return stored values, and Name, Type and ArticleStyleName can also be
 * reassigned after Load.
 */
using System.Xml;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion
{
	internal sealed class ItemTemplate
	{
		public enum ItemTemplateType {
			Unknown,
			Article,
			Navigation,
			WebArticleOverview,
			Toc,
			Database,
			Form
		}

		private string _description;

		private string _emptyItemCode;
		/// <summary>
		/// "-" holds only until Load runs, which overwrites it with the articlestyle element.
		/// </summary>
		private string _articleStyleName= "-";

		private string _name;
		private string _requiredPageFileType;

		private string _textCode;

		/// <summary>
		/// Unknown until Load maps the type element or a caller sets Type.
		/// </summary>
		private ItemTemplateType _type;

		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}

		public ItemTemplateType Type {
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}
		
		public string ArticleStyleName {
			get {
				return _articleStyleName;
			}
			set {
				_articleStyleName = value;
			}
		}
		

		public string TextCode {
			get {
				return SyntaxConverter.Convert(_textCode, SyntaxConverterContext.Html);
			}
		}

		public string RequiredPageFileType {
			get {
				return _requiredPageFileType;
			}
		}

		public string EmptyItemCode {
			get {
				return SyntaxConverter.Convert(_emptyItemCode, SyntaxConverterContext.Html);
			}
		}

		/// <summary>
		/// name, requiredPageFileType, articlestyle and type are read with NotEmpty, and the rest
		/// with AllowEmpty. The description is stored but not exposed by any member.
		/// </summary>
		public void Load(XmlNode node) {
			XmlHelper.ReadNode(out _name, node, "name", XmlHelper.ReadType.NotEmpty);
			XmlHelper.ReadNode(out _requiredPageFileType, node, "requiredPageFileType", XmlHelper.ReadType.NotEmpty);
			XmlHelper.ReadNode(out _articleStyleName, node, "articlestyle", XmlHelper.ReadType.NotEmpty);
			XmlHelper.ReadNode(out _description, node, "description", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _textCode, node, "text", XmlHelper.ReadType.AllowEmpty);
			XmlHelper.ReadNode(out _emptyItemCode, node, "empty", XmlHelper.ReadType.AllowEmpty);
			string typeStr;
			XmlHelper.ReadNode(out typeStr, node, "type", XmlHelper.ReadType.NotEmpty);
			_type = GetItemTemplateTypeByString(typeStr);
		}

		/// <summary>
		/// Matching ignores case. For example, "Overview" maps to WebArticleOverview. Grid words
		/// such as "area" are not in this switch and yield Unknown, because items use Article
		/// instead.
		/// </summary>
		private static ItemTemplateType GetItemTemplateTypeByString(string str) {
			var ret = ItemTemplateType.Unknown;
			switch (str.ToLowerInvariant()) {
				case "article":
					ret = ItemTemplateType.Article;
					break;
				case "navigation":
					ret = ItemTemplateType.Navigation;
					break;
				case "overview":
					ret = ItemTemplateType.WebArticleOverview;
					break;
				case "toc":
					ret = ItemTemplateType.Toc;
					break;
				case "database":
					ret = ItemTemplateType.Database;
					break;
				case "form":
					ret = ItemTemplateType.Form;
					break;
			}
			return ret;
		}
	}
}
