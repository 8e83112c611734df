/*
 * Tells which storage form a template folder uses: an MDB template has template.mdb, and an XML
 * template has template.xml or any *.zptpl file. A folder that does not exist counts as neither,
 * and one folder can pass both checks.
 */
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10
{
  public static class TemplateMdb2XmlHelper
  {
    public static bool IsMdbTemplate(ZlpDirectoryInfo templateFolderPath)
    {
      if (templateFolderPath.Exists)
      {
        // Does template.mdb exist?
        var templateFilePath = ZlpPathHelper.Combine(templateFolderPath.FullName, "template.mdb");
        return ZlpIOHelper.FileExists(templateFilePath);
      }

      return false;
    }

    public static bool IsXmlTemplate(ZlpDirectoryInfo templateFolderPath)
    {
      if (templateFolderPath.Exists)
      {
        // Does template.xml exist?
        var templateXmlFilePath = ZlpPathHelper.Combine(templateFolderPath.FullName, "template.xml");
        return ZlpIOHelper.FileExists(templateXmlFilePath) ||
          ProducerFileHelper.FileWildcardExists(templateFolderPath.FullName, "*.zptpl");
      }

      return false;
    }
  }
}
