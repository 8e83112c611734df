/*
 * Holds a colour scheme's colours in list order and moves them to and from XML as "color" child
 * elements, each with a "color" attribute in HTML colour notation and a "name" attribute. Load
 * replaces the whole list from a parent node, and Store appends one element per entry in the same
 * order, so stored colours load back in their original order.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Template.ColorSchemes
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Xml;
	using Ralvenor.EnterpriseLibrary.Common;
	using Ralvenor.EnterpriseLibrary.Tools;

	/// <summary>
	/// This collection only stores colors in the correct order.
	/// </summary>
	public class ColorSchemeColorCollection : List<ColorSchemeColor>
	{
		private readonly ColorScheme _colorScheme;

		#region Ctor

		public ColorSchemeColorCollection(ColorScheme colorScheme)
		{
			_colorScheme = colorScheme;
		}
		#endregion

		#region Methods

		public void Load(XmlNode parentNode)
		{
			// Clearing first means a null parent or one without color elements leaves the list
			// empty.
			this.Clear();

			if (parentNode != null)
			{
				var nodes = parentNode.SelectNodes("color");
				if (nodes != null)
				{
					foreach (XmlNode node in nodes)
					{
						var color = new ColorSchemeColor(_colorScheme);

						string s1;
						XmlHelper.ReadAttribute(out s1, node.Attributes["color"]);
						// A missing or empty colour attribute leaves the colour as
						// ColorSchemeColor sets it; a value that cannot be converted becomes
						// Color.Empty.
						if (!string.IsNullOrEmpty(s1))
						{
							var color2 = ImageHelper.ConvertHtmlColorToColor(s1);
							color.Color = color2.HasValue ? color2.Value : Color.Empty;
						}

						string s2;
						XmlHelper.ReadAttribute(out s2, node.Attributes["name"]);
						color.Name = s2;

						Add(color);
					}
				}
			}
		}

		public void Store(XmlElement parentNode)
		{
			// Existing children of the parent are kept; the new elements are appended after them.
			var ownerDocument = parentNode.OwnerDocument;

			foreach (ColorSchemeColor color in this)
			{
				var el = ownerDocument.CreateElement("color");
				parentNode.AppendChild(el);

				var attribute = ownerDocument.CreateAttribute("color");
				attribute.Value = ImageHelper.ConvertColorToHtmlColor(color.Color);
				el.Attributes.Append(attribute);

				attribute = ownerDocument.CreateAttribute("name");
				attribute.Value = color.Name;
				el.Attributes.Append(attribute);
			}
		}

		#endregion

		#region Properties

		public ColorScheme ColorScheme
		{
			get { return _colorScheme; }
		}

		/// <summary>
		/// Builds a new array on each access, in list order.
		/// </summary>
		public Color[] DirectColors
		{
			get
			{
				var res = new List<Color>();

				foreach (ColorSchemeColor c in this)
				{
					res.Add(c.Color);
				}

				return res.ToArray();
			}
		}

		#endregion
	}
}
