/*
 * Reads an XML descriptor rooted at "branch" into a name, a description and a base64-encoded list
 * image, and orders instances by name. Pass a path to the constructor to load at once, or set
 * FilePath and then call Load.
 */
using System;
using System.Drawing;
using ZetaLongPaths;
using System.Xml;
using NorvoFen.LegacyRuntimeBusinessLogic.Imaging;
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport {
  public class ContentFile : IComparable, IComparable<ContentFile> {
    public ContentFile() { }
    public ContentFile(string filePath) {
      FilePath = filePath;
      Load();
    }
    public string FilePath { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Image ListImage { get; set; }
    public int CompareTo(object obj) {
      // Any argument that is not a ContentFile makes this cast throw InvalidCastException.
      return this.CompareTo((ContentFile)obj);
    }
    public int CompareTo(ContentFile other) {
      // Ordinal, case-sensitive order: "Zeta" sorts before "alpha" because 'Z' (90) is below 'a'
      // (97).
      return string.CompareOrdinal(Name, other.Name);
    }
    public void Load() {
      // A null path or a missing file leaves every property as it was, without throwing.
      if (FilePath != null && ZlpIOHelper.FileExists(FilePath)) {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, the document does not fetch external DTDs or entities.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(FilePath);
        XmlNode node = xmlDoc.SelectSingleNode("/branch/@name");
        Name = node == null ? string.Empty : node.Value;
        node = xmlDoc.SelectSingleNode("/branch/description");
        Description = node == null ? string.Empty : node.InnerText;
        node = xmlDoc.SelectSingleNode("/branch/branchImage");
        // An absent or blank element gives a null image, and text that is not base64 makes
        // FromBase64String throw FormatException.
        ListImage = node == null || string.IsNullOrWhiteSpace(node.InnerText)
                           ? null
                           : ProducerImageHelper.LoadFromBytes(Convert.FromBase64String(node.InnerText));
      }
    }
  }
}
