using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;

/// <summary>
/// Where robots.txt lies: the attributes robotstxt_filename (default robots.txt) and
/// robotstxt_foldername (default the site root), always in the Output flavor.
/// </summary>
public class RobotsTxtGeneratorBase
{
    protected RobotsTxtGeneratorBase(WebProject project, WebPage scopePage, StoreInformation storeInformation, Layout layout)
    {
        Project = project;
        ScopePage = scopePage;
        // Cloned so later changes to the caller's instance do not reach this generator.
        StoreInformation = storeInformation?.Clone();
        Layout = layout;
    }

    protected WebProject Project { get; }

    protected WebPage ScopePage { get; }

    protected StoreInformation StoreInformation { get; }

    protected Layout Layout { get; }

    public FileInfo RobotsTxtFilePath
    {
        get
        {
            var fileName = attributeOrDefault("robotstxt_filename", "robots.txt");
            return Project.PageManager.GetAbsolutePageOutputFilePath(
                new WebPage(Project.PageManager)
                {
                    IsTemporaryInMemoryOnly = true,
                    FolderName = attributeOrDefault("robotstxt_foldername", "/"),
                    FileName = ZspPathHelper.GetFileNameWithoutExtension(fileName),
                    FileType = ZspPathHelper.GetExtension(fileName),
                    ProjectFolder = Project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible),
                },
                Layout,
                StoreInformation?.CloneAsOutputFlavor(OutputFlavor.Output) ?? new StoreInformation(OutputFlavor.Output));
        }
    }

    private string attributeOrDefault(string name, string defaultValue)
    {
        var value = ScopePage != null
            ? ScopePage.GetInheritedAttributeValue(name)
            : Project.AttributeManager.GetGlobalAttribute(name);
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
