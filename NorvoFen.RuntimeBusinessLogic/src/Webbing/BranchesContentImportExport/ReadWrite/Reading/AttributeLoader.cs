/*
 * Reads one attribute XML element into an AttributeModel. The category name, name and UI name come
 * straight from XML attributes, and the entail flag is converted to a boolean with the invariant
 * culture. The value and the field style JSON are read from child elements rather than from
 * attributes.
 */
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Reading
{
    static class AttributeLoader
    {
        public static AttributeModel LoadAttribute(XmlNode attributeNode, AttributeLoaderInformation information)
        {
            // The invariant culture is passed to the entail conversion rather than leaving that
            // conversion to the current thread culture.
            CultureInfo culture = CultureInfo.InvariantCulture;

            // The result is a new model on each call, built in a single initializer; nothing else
            // on the node is read.
            AttributeModel attribute = new AttributeModel()
                                           {
                                               CategoryName = ReadWriteHelper.ReadAttribute(attributeNode,
                                                                                            "categoryName"),
                                               Entail = ConvertHelper.ToBoolean(ReadWriteHelper.ReadAttribute(attributeNode,
                                                                                                              "entail"),
                                                                                culture),
                                               Name = ReadWriteHelper.ReadAttribute(attributeNode, "name"),
                                               UIName = ReadWriteHelper.ReadAttribute(attributeNode, "uiName"),
                                               Value = ReadWriteHelper.ReadChildNode(attributeNode, "value"),
                                               FieldStyleJson =
                                                   ReadWriteHelper.ReadChildNode(attributeNode, "fieldStyleJson")
                                           };

            return attribute;
        }
    }
}
