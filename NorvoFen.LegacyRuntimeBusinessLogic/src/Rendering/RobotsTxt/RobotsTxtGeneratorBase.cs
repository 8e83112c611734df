/*
 * Holds the project, scope page, store information and template project shared by robots.txt
 * generators and works out where the robots.txt file goes. The file name and folder come from the
 * global attributes "robotstxt_filename" and "robotstxt_foldername", defaulting to "robots.txt"
 * and "/", and are resolved as a temporary in-memory page in the first active, visible project
 * folder.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.RobotsTxt
{
  public class RobotsTxtGeneratorBase
  {
    protected RobotsTxtGeneratorBase(WebProject webProject, WebPage scopePage, StoreInformation storeInformation, TemplateProject templateProject)
    {
      _webProject = webProject;
      _scopePage = scopePage;
      // Keeps the result of Clone() on the passed store information, not the passed object.
      _storeInformation = storeInformation.Clone();
      _templateProject = templateProject;
    }

    protected WebProject WebProject
    {
      get { return _webProject; }
    }

    protected StoreInformation StoreInformation
    {
      get { return _storeInformation; }
    }

    protected TemplateProject TemplateProject
    {
      get { return _templateProject; }
    }

    /// <summary>
    /// An AllFlavors store information is narrowed to OutputFlavor.OutputFlavor before the output
    /// path is resolved, since the page manager is asked for a single output file path.
    /// </summary>
    protected ZlpFileInfo RobotsTxtFilePath
    {
      get
      {
        StoreInformation storeInformation = StoreInformation;
        if (storeInformation.OutputFlavor == OutputFlavor.AllFlavors)
        {
          storeInformation.OutputFlavor = OutputFlavor.OutputFlavor;
        }
        return WebProject.PageManager.GetAbsolutePageOutputFilePath(
          new WebPage(WebProject.PageManager) {IsTemporaryInMemoryOnly = true, FolderName = robotsTxtFolderName, FileName = robotsTxtFileNameWithoutExtension, FileType = robotsTxtFileExtension, ProjectFolder = WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible)}, TemplateProject,
          storeInformation);
      }
    }

    /// <summary>
    /// A configured name such as "robots-staging.txt" gives the name "robots-staging" here, with
    /// its extension taken separately by robotsTxtFileExtension.
    /// </summary>
    private string robotsTxtFileNameWithoutExtension
    {
      get { return ZlpPathHelper.GetFileNameWithoutExtension(RobotsTxtFileName);}
    }

    private string RobotsTxtFileName
    {
      get
      {
        // An empty or missing attribute value falls back to "robots.txt".
        string modifiedName = IntelligentGetAttributeValue("robotstxt_filename");
        if (!String.IsNullOrEmpty(modifiedName))
        {
          return modifiedName;
        }
        return "robots.txt";
      }
    }

    private string robotsTxtFolderName
    {
      get
      {
        // An empty or missing attribute value falls back to the root folder "/".
        string modifiedName = IntelligentGetAttributeValue("robotstxt_foldername");
        if (!String.IsNullOrEmpty(modifiedName))
        {
          return modifiedName;
        }
        return "/";
      }
    }


    private string robotsTxtFileExtension
    {
      get
      {
        return ZlpPathHelper.GetExtension(RobotsTxtFileName);
      }
    }

    protected WebPage ScopePage
    {
      get { return _scopePage; }
    }

    #region Private

    private readonly WebPage _scopePage;
    private readonly StoreInformation _storeInformation;
    private readonly TemplateProject _templateProject;
    private readonly WebProject _webProject;

    /// <summary>
    /// Reads a global attribute through the project's attribute manager.
    /// </summary>
    private string IntelligentGetAttributeValue(string name)
    {
      return WebProject.AttributeManager.LookupGlobalAttributeValue(name);
    }
    #endregion
  }
}
