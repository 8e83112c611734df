// The project's own layout variant ("snapshot"): one XML file of a layout's setting values, named by its root's name attribute.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Snapshots
{
    public class LayoutSnapshot : IComparable<LayoutSnapshot>
    {
        /// <summary>
        /// The colour that marks the automatic snapshot taken before a layout is changed.
        /// </summary>
        public static readonly Color AutomaticColor = Color.Gray;

        private XmlElement _root;

        public LayoutSnapshot(ZlpFileInfo variantXmlFilePath)
        {
            VariantXmlFilePath = variantXmlFilePath;
        }

        public ZlpFileInfo VariantXmlFilePath { get; private set; }

        /// <summary>
        /// The file name with its extension, as the project's layout settings store it.
        /// </summary>
        public string VariantFileName => VariantXmlFilePath.Name;

        /// <summary>
        /// The name stored in the file, else the file name without its order prefix.
        /// </summary>
        public string Name
        {
            get
            {
                var name = Root?.GetAttribute(@"name");
                return string.IsNullOrEmpty(name)
                    ? StripOrderPrefix(ZlpPathHelper.GetFileNameWithoutExtension(VariantXmlFilePath.FullName))
                    : name;
            }
        }

        public bool IsAutomaticSnapshot => string.Equals(Root?.GetAttribute(@"automatic"), @"true", StringComparison.OrdinalIgnoreCase);

        internal XmlElement Root
        {
            get
            {
                if (_root == null && VariantXmlFilePath.Exists)
                {
                    var document = new XmlDocument();
                    document.LoadXml(ZlpIOHelper.ReadAllText(VariantXmlFilePath.FullName));
                    _root = document.DocumentElement;
                }
                return _root;
            }
        }

        public void Delete()
        {
            VariantXmlFilePath.Delete();
        }

        /// <summary>
        /// "01_Blue" and "01 - Blue" become "Blue"; a name without a number prefix stays as it is.
        /// </summary>
        public static string StripOrderPrefix(string fileName)
        {
            return fileName == null ? null : Regex.Replace(fileName, @"^\d+\s*[-_.]?\s*", string.Empty);
        }

        /// <summary>
        /// File names sort the snapshots, so an order prefix sets their order.
        /// </summary>
        public int CompareTo(LayoutSnapshot other)
        {
            return other == null ? 1 : string.Compare(VariantFileName, other.VariantFileName, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() => Name;
    }
}
