/*
 * Finds the layout name recorded in a project's template files. It first searches the whole folder
 * tree for a .zptpl file or template.xml and reads the text element named layout. Only if that
 * gives an empty result does it query the TextTemplate table of template.mdb. Both lookups prefer
 * a file whose containing folder is named after the hint and otherwise take the first match
 * anywhere, returning the trimmed name or null.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Layout.Core.ToV125
{
    /// <summary>
    /// This functionality reads the actual name of a layout from zptpl files or Access mdbs.
    /// </summary>
    internal sealed class V125LayoutFromTemplateDeterminer
    {
        private readonly ZlpDirectoryInfo _webProjectBaseFolderPath;
        public V125LayoutFromTemplateDeterminer(ZlpDirectoryInfo webProjectBaseFolderPath)
        {
            _webProjectBaseFolderPath = webProjectBaseFolderPath;
        }

        public string DetermineLayoutName(string hintLayoutName)
        {
            // A whitespace-only layout text trims to an empty string, which also sends the lookup
            // on to the MDB.
            var xmlLayoutName = determineLayoutNameXml(hintLayoutName);
            if (!string.IsNullOrEmpty(xmlLayoutName))
                return xmlLayoutName;
            return determineLayoutNameMdb(hintLayoutName);
        }

        private string determineLayoutNameXml(string hintLayoutName)
        {
            var xmlFile = _webProjectBaseFolderPath.GetFiles("*.*", SearchOption.AllDirectories)
                .FirstOrDefault(f => (f.Extension.EqualsNoCase(".zptpl") || f.Name.EqualsNoCase("template.xml")) &&
                (string.IsNullOrEmpty(hintLayoutName) || f.Directory.Name.EqualsNoCase(hintLayoutName)));
            // If no template file sits in a folder named like the hint, the first template file
            // anywhere is used, which may belong to another layout. With a null or empty hint,
            // both searches return the same file.
            if (xmlFile == null)
            {
                xmlFile = _webProjectBaseFolderPath.GetFiles("*.*", SearchOption.AllDirectories)
                    .FirstOrDefault(f => f.Extension.EqualsNoCase(".zptpl") || f.Name.EqualsNoCase("template.xml"));
            }
            if (xmlFile == null)
                return null;

            var xmlDocument = new XmlDocument();
            xmlDocument.Load(xmlFile.FullName);
            // Only the first text element with name='layout' under /template/texts is read.
            var xmlNode = xmlDocument.SelectSingleNode("/template/texts/text[@name='layout']");
            if (xmlNode == null)
                return null;

            var innerText = xmlNode.InnerText;
            if (!string.IsNullOrEmpty(innerText))
                return innerText.Trim();
            return null;
        }

        private string determineLayoutNameMdb(string hintLayoutName)
        {
            var mdbFile = _webProjectBaseFolderPath.GetFiles("*.*", SearchOption.AllDirectories)
                .FirstOrDefault(f => f.Name.EqualsNoCase("template.mdb") &&
                (string.IsNullOrEmpty(hintLayoutName) || f.Directory.Name.EqualsNoCase(hintLayoutName)));
            if (mdbFile == null)
            {
                mdbFile = _webProjectBaseFolderPath.GetFiles("*.*", SearchOption.AllDirectories)
                    .FirstOrDefault(f => f.Name.EqualsNoCase("template.mdb"));
            }
            if (mdbFile == null)
                return null;

            var obj = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(AccessMdbSimpleAccessor
                .ExecuteValue(mdbFile, "SELECT [Value] FROM [TextTemplate] WHERE [Name]='layout'"));
            if (!string.IsNullOrEmpty(obj))
                return obj.Trim();
            return null;
        }
    }
}
