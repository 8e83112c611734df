/*
 * Reads the header of an exported branch (its name, version and list image) from either a single
 * XML file or a folder containing branch.xml. Loading runs once in the constructor, so a missing
 * file leaves Name, Version and ListImage null, and malformed XML throws out of the constructor.
 * Instances sort by Name with ordinal comparison.
 */
using System.Drawing;
using System.Xml;
using NorvoFen.BaseImaging;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;

public class BranchContentFile : IComparable, IComparable<BranchContentFile>
{
    public BranchContentFile(ZspFileOrDirectoryInfo path)
    {
        this.Path = path;
        this.Load();
    }

    public ZspFileOrDirectoryInfo Path { get; }
    public string Name { get; private set; } = null!;
    public Version Version { get; private set; } = null!;
    public Image ListImage { get; private set; } = null!;
    /// <summary>
    /// For a file path this is the file name with extension; for an existing folder holding
    /// branch.xml it is that folder's name; otherwise null.
    /// </summary>
    public string? FileSystemBranchNameIntelligent
    {
        get
        {
            if (this.Path?.IsFile == true)
            {
                return this.Path.File.Name;
            }
            else if (this.Path?.IsDirectory == true && this.Path.Exists)
            {
                if (this.Path.Directory.CombineFile("branch.xml").Exists)
                {
                    return this.Path.Directory.CombineFile("branch.xml")!.Directory.Name;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Throws InvalidCastException for other types and NullReferenceException for null, through the
    /// typed overload.
    /// </summary>
    public int CompareTo(Object? obj)
    {
        return CompareTo((BranchContentFile)obj!);
    }

    public int CompareTo(BranchContentFile? other)
    {
        return String.CompareOrdinal(Name, other!.Name);
    }

    /// <summary>
    /// A file path must exist; a folder path must contain branch.xml. Any other case returns null
    /// and Load leaves the properties unset.
    /// </summary>
    private FileInfo? getXmlFilePath()
    {
        if (this.Path?.IsFile == true && this.Path.Exists == true)
        {
            return this.Path.File;
        }
        else if (this.Path?.IsDirectory == true && this.Path.Exists)
        {
            if (this.Path.Directory.CombineFile("branch.xml").Exists)
            {
                return this.Path.Directory.CombineFile("branch.xml");
            }
        }

        return null;
    }

    private void Load()
    {
        var fileToLoad = this.getXmlFilePath();
        if (fileToLoad != null)
        {
            var doc = new XmlDocument();
            doc.Load(fileToLoad.FullName);
            XmlNode? xmlNode;
            xmlNode = doc.SelectSingleNode("/branch/@name");
            // A missing name attribute gives an empty string; a missing or unparsable version
            // gives 0.0.
            Name = xmlNode == null ? String.Empty : xmlNode.Value!;
            xmlNode = doc.SelectSingleNode("/branch/@version");
            this.Version = xmlNode == null
                ? new Version()
                : Version.TryParse(xmlNode.Value, out Version? version) ? version : new Version();
            xmlNode = doc.SelectSingleNode("/branch/branchImage");
            byte[]? logoByteArray =
                Base64NodeHelper.DecodeBase64Value(xmlNode != null ? xmlNode.InnerText : null, "branchImage");
            this.ListImage = (logoByteArray == null ? null : ProducerImageHelper.LoadFromBytes(logoByteArray))!;
            // Without an embedded branchImage, the branch.png next to the XML file is used,
            // matching what folder-mode export writes.
            if (this.ListImage == null &&
                fileToLoad.Directory!.CombineFile("branch.png").Exists)
            {
                this.ListImage = new ZetaImagingLoaderSaver().LoadImage(
                    fileToLoad.Directory!.CombineFile("branch.png"), false, null)!;
            }
        }
    }
}
