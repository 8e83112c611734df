using System;
using System.Text;
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Managers;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Managers {
/// <summary>
/// Manages template projects.
/// Use the property MayNotHaveTemplateProjects or method MayHaveTemplateProjects to ensure whether there 
/// are some templates.
/// </summary>
public class TemplateProjectsManager : WebManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable {

//-------------------------------------------------------------
//  Private fields
//-------------------------------------------------------------

    private TemplateProject _smartObjectsTemplateProject;
    /// <summary>
    /// Cache clearing on scavenge is throttled to at most once per two hours.
    /// </summary>
    private static readonly TimeSpan _scavengeDelta = new TimeSpan(hours: 2, minutes: 0, seconds: 0);

    private readonly List<TemplateProject> _cacheFor_AllTemplateProjects = new List<TemplateProject>();
    private readonly object _cacheLock = new object();
    private bool _isCacheActive = true;
    private DateTime _lastScavengeTime = DateTime.MinValue;
    private int _scavengeCount;

//-------------------------------------------------------------
//  Constructor
//-------------------------------------------------------------

    /// <summary>Initializes a new instance of the class.</summary>
    /// <param name="webProject">The parent web project.</param>
    public TemplateProjectsManager(WebProject webProject) : base(webProject) {
        // Registers with the application cache manager; DoDispose unregisters, from either Dispose
        // or the finalizer.
        Host.Current.ApplicationCacheManager.RegisterCache(this);
    }

    ~TemplateProjectsManager() {
        DoDispose();
    }

    /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
    public void Dispose() {
        DoDispose();
        // Dispose already unregistered, so the finalizer need not run again.
        GC.SuppressFinalize(this);
    }

    private void DoDispose() {
        NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
    }

//-------------------------------------------------------------
//  Methods
//-------------------------------------------------------------

    /// <summary>Gets all potential template directory names with full path in the specified directory.</summary>
    /// <param name="rootDirectory">The root directory.</param>
    /// <returns>The list of template directories.</returns>
    public List<FileOrDirectoryInfo> GetOpenableTemplatesPathList(FileOrDirectoryInfo rootDirectory) {
        return GetOpenableTemplatesPathList(rootDirectory, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
    }

    private List<FileOrDirectoryInfo> GetOpenableTemplatesPathList(FileOrDirectoryInfo rootDirectory, HashSet<string> visitedRoots) {
        visitedRoots.Add(rootDirectory.FullName.TrimEnd('\\'));
        List<FileOrDirectoryInfo> dirPathList = new List<FileOrDirectoryInfo>();

        // Only immediate subdirectories are checked; a template folder nested deeper is not found
        // unless reached through a shortcut.
        foreach (System.IO.DirectoryInfo dirInfo in rootDirectory.Directory.GetDirectories()) {
            if (IsValidTemplatePath(new FileOrDirectoryInfo(dirInfo))) {
                dirPathList.Add(new FileOrDirectoryInfo(dirInfo));
            }
        }

        // Windows shortcuts are followed into their target folders, whose subfolders are searched
        // the same way.
        System.IO.FileInfo[] fileList = rootDirectory.Directory.GetFiles("*.lnk");
        foreach (System.IO.FileInfo fileInfo in fileList) {
            ShellShortcut shortcut = new ShellShortcut(fileInfo.FullName);
            FileOrDirectoryInfo linkedRootDirectory = new FileOrDirectoryInfo(shortcut.Path);
            if (linkedRootDirectory.Directory.Exists && visitedRoots.Add(linkedRootDirectory.FullName.TrimEnd('\\'))) {
                // Recursion through shortcuts skips folders already visited, so shortcuts pointing
                // back into each other end the search.
                List<FileOrDirectoryInfo> linkedDirPathList = GetOpenableTemplatesPathList(linkedRootDirectory, visitedRoots);
                if (linkedDirPathList != null) {
                    dirPathList.AddRange(linkedDirPathList);
                }
            }
        }

        return dirPathList;
    }

    /// <summary>Determines whether the specified path is a valid template project directory path.</summary>
    /// <param name="path">The path.</param>
    /// <returns>
    /// true - The path is valid.<br/>
    /// false - The path is not valid.
    /// </returns>
    public static bool IsValidTemplatePath(FileOrDirectoryInfo path) {
        // A folder counts as a template project only when it exists and contains the settings
        // database file.
        try {
            return
               path.Exists &&
               path.Directory.Exists &&
               path.Combine(TemplateProjectSettings.FixDatabaseFileName).File.Exists
            ;
        }
        catch (NotSupportedException) {
            return false;
        }
        catch (System.IO.PathTooLongException) {
            return false;
        }
    }

    /// <summary>Gets the template project in the specified directory.</summary>
    /// <param name="templateFolder">The template folder.</param>
    /// <param name="loadIfNotPresent">if set to true, the project is loaded when it is not cached.</param>
    /// <returns>The template project.</returns>
    public TemplateProject GetTemplateProjectByFolder(string templateFolder, bool loadIfNotPresent) {
        // Trailing backslashes are removed on both sides and the compare ignores case, so "C:\T\"
        // and "c:\t" match the same cached project.
        var folder = new FileOrDirectoryInfo(templateFolder.TrimEnd('\\'));
        lock (_cacheLock) {
            var templateProjects = GetCacheFor_AllTemplateProjects();
            foreach (var templateProject in templateProjects) {
                if (string.Compare(folder.FullName, templateProject.Settings.BaseFolder.FullName.TrimEnd('\\'), true) == 0) {
                    return templateProject;
                }
            }
            if (loadIfNotPresent) {
                var newTemplateProject = new TemplateProject(this);
                // The untrimmed folder is passed to Load; the project is cached under the lock, so
                // concurrent callers do not load the same folder twice.
                newTemplateProject.Load(new FileOrDirectoryInfo(templateFolder));
                _cacheFor_AllTemplateProjects.Add(newTemplateProject);
                return newTemplateProject;
            }
            // Reached only when the project is not cached and loading was not requested.
            throw new ApplicationException(string.Format(Resources.Str_TemplateProjectsManager_TemplateProjectForFolder0NotFound, templateFolder));
        }
    }

    /// <summary>Gets the template project with the specified ID. Returns null of no project was found.</summary>
    /// <param name="id">The ID.</param>
    /// <returns>The found template project, otherwise null.</returns>
    public TemplateProject GetTemplateProjectByID(int id) {
        lock (_cacheLock) {
            foreach (var project in GetCacheFor_AllTemplateProjects()) {
                if (project.ID == id) {
                    return project;
                }
            }
        }
        return null;
    }

    /// <summary>Determines whether this instance has the specified template project.</summary>
    /// <param name="templateProject">The template project.</param>
    /// <returns>
    /// true if this instance has the specified template project; otherwise, false.
    /// </returns>
    public bool HasTemplateProject(TemplateProject templateProject) {
        TemplateProject templateProjectFromCache = GetTemplateProjectByID(templateProject.ID);
        // A project is counted as present only if cached under the same ID and not empty.
        return templateProjectFromCache != null && templateProjectFromCache.IsEmpty == false;
    }

    /// <summary>Gets all file names from the "gen" (non-Item) subfolders of all template projects.
    /// Returns null if there is no template project.
    /// </summary>
    /// <returns>All file names from the "gen" (non-Item) subfolders.</returns>
    public string[] GetIntersectTemplatesFileNames() {
        lock (_cacheLock) {
            if (GetCacheFor_AllTemplateProjects().Count <= 0) {
                return null;
            }
            // A set removes duplicates, so this is the union of file names across projects despite
            // the method name.
            Set<string> templateNames = new Set<string>();
            foreach (TemplateProject templateProject in GetCacheFor_AllTemplateProjects()) {
                templateNames.AddRange(templateProject.TemplateFileManager.GetFileNames(true));
            }
            return templateNames.ToArray();
        }
    }

    /// <summary>Gets all file names from the "gen/Items" subfolders corresponding to the style name of the specified WebArticle
    /// of all template projects.
    /// Returns null if there is no template project.
    /// </summary>
    /// <param name="article">The article.</param>
    /// <returns>All item template file names.</returns>
    public string[] GetIntersectItemTemplatesNames(WebArticle article) {
        return GetIntersectItemTemplatesNames(article.StyleName);
    }

    /// <summary>Gets all file names from the "gen/Items" subfolders corresponding to the style name of the specified WebArticle
    /// of all template projects.
    /// Returns null if there is no template project.
    /// </summary>
    /// <param name="articleStyle">The article style name.</param>
    /// <returns>All item template file names.</returns>
    public string[] GetIntersectItemTemplatesNames(string articleStyle) {
        lock (_cacheLock) {
            if (GetCacheFor_AllTemplateProjects().Count <= 0) {
                return null;
            }
            List<string[]> allTemplateNames = new List<string[]>();
            foreach (TemplateProject templateProject in GetCacheFor_AllTemplateProjects()) {
                allTemplateNames.Add(templateProject.ItemTemplateManager.GetItemTemplateNames(articleStyle));
            }
            // An empty name list from the first project means no name can be common to all, so
            // null is returned early.
            if ((allTemplateNames.Count <= 0) || (allTemplateNames[0].Length <= 0)) {
                return null;
            }
            if (allTemplateNames.Count == 1) {
                return allTemplateNames[0];
            }
            List<string> retVal = new List<string>();
            foreach (string expectedName in allTemplateNames[0]) {
                int nameCount = 1;
                // Counts in how many projects the name occurs, compared case-insensitively; break
                // counts each project at most once. With three projects, a name found in all three
                // reaches nameCount 3 and is kept.
                for (int templateIndex2 = 1; templateIndex2 < allTemplateNames.Count; templateIndex2++) {
                    foreach (string checkedName in allTemplateNames[templateIndex2]) {
                        if (string.Compare(checkedName, expectedName, true) == 0) {
                            nameCount++;
                            break;
                        }
                    }
                }
                if (nameCount == allTemplateNames.Count) {
                    retVal.Add(expectedName);
                }
            }
            // An empty intersection returns null rather than an empty array, matching the
            // no-project case.
            if (retVal.Count <= 0) {
                return null;
            }
            return retVal.ToArray();
        }
    }

    /// <summary>Gets the template file path for the specified page from the specified template file.</summary>
    /// <param name="page">The page.</param>
    /// <param name="templateProject">The template project. May be null for base project.</param>
    /// <returns>The template file path.</returns>
    public System.IO.FileInfo GetPageTemplateFilePath(WebPage page, TemplateProject templateProject) {
        string templateFile = page.TemplateFile;
        if (string.IsNullOrEmpty(templateFile)) {
            // The page's own template file takes precedence; the folder's template is the
            // fallback.
            WebProjectFolder folder = page.ProjectFolder;
            if (DBObjectBase.IsNullOrEmpty(folder) == false) {
                templateFile = folder.TemplateFile;
            }
        }
        string templateFileName;
        if (string.IsNullOrEmpty(templateFile)) {
            if (templateProject == null) {
                throw new TemplateException(Resources.Str_TemplateProjectsManager_NoTemplateInTheProject);
            }
            // Without any named template, a file called "default" with any extension is used.
            templateFileName = "default.*";
        }
        else {
            templateFileName = templateFile + ".*";
        }
        if (templateProject == null) {
            throw new TemplateException(string.Format(Resources.Str_TemplateProjectsManager_TemplateFileNotFound, templateFileName));
        }
        // The first match wins when several extensions exist for the same name.
        var files = templateProject.TemplateFileManager.GetFilePaths(templateFileName);
        if (files.Length > 0) {
            return files[0];
        }
        throw new TemplateException(string.Format(Resources.Str_TemplateProjectsManager_TemplateFileNotFound, templateFileName));
    }

    /// <summary>Gets the template file contents for the specified page from the specified template file.</summary>
    /// <param name="page">The page.</param>
    /// <param name="templateProject">The template project. May be null for base project.</param>
    /// <returns>The template file contents.</returns>
    public string[] GetPageTemplateFileContents(WebPage page, TemplateProject templateProject) {
        List<string> retVal = new List<string>();
        System.IO.FileInfo templateFilePath = GetPageTemplateFilePath(page, templateProject);
        string templateHtml = UnicodeString.ReadTextFile(templateFilePath);
        retVal.Add(templateHtml);
        // For a frameset, every frame's file is read as well and appended after the frameset page,
        // in frame order.
        if (HtmlFrameHelper.IsFrameset(templateHtml)) {
            FileOrDirectoryInfo[] frameFilesPath = HtmlFrameHelper.GetFrameFileNames(templateHtml);
            if (frameFilesPath != null) {
                foreach (FileOrDirectoryInfo frameFilePath in frameFilesPath) {
                    string frameHtml = UnicodeString.ReadTextFile(frameFilePath.File);
                    retVal.Add(frameHtml);
                }
            }
        }
        return retVal.ToArray();
    }

    /// <summary>Changes the encodings of all files in all template projects.</summary>
    /// <param name="newEncoding">The new encoding.</param>
    /// <param name="useBomIfApplicable">If set to true, the BOM (byte order mark) is added to the file.</param>
    public void ChangeTemplatesEncodings(Encoding newEncoding, bool useBomIfApplicable) {
        lock (_cacheLock) {
            foreach (TemplateProject templateProject in GetCacheFor_AllTemplateProjects()) {
                ChangeTemplateEncodings(templateProject, newEncoding, useBomIfApplicable);
            }
        }
    }

    /// <summary>Changes the encodings of all files in the specified template project.</summary>
    /// <param name="templateProject">The template project.</param>
    /// <param name="newEncoding">The new encoding.</param>
    /// <param name="useBomIfApplicable">If set to true, the BOM (byte order mark) is added to the file.</param>
    public void ChangeTemplateEncodings(TemplateProject templateProject, Encoding newEncoding, bool useBomIfApplicable) {
        var dirTemplates = templateProject.Settings.TemplatesFolder;
        // Only files directly in the templates folder are converted, not those in subfolders.
        System.IO.FileInfo[] files = dirTemplates.GetFiles();
        foreach (System.IO.FileInfo file in files) {
            UnicodeString.ChangeHtmlFileEncoding(file, newEncoding, useBomIfApplicable);
        }
    }

    /// <summary>Removes the specified template project from the cache.</summary>
    /// <param name="templateProject">The template project.</param>
    public void RemoveTemplate(TemplateProject templateProject) {
        lock (_cacheLock) {
            _cacheFor_AllTemplateProjects.Remove(templateProject);
        }
    }

    /// <summary>Gets the next template project in the bubble chain.</summary>
    /// <param name="templateProject">The template project.</param>
    /// <returns>The next template project. null, if none exists.</returns>
    public TemplateProject GetNextTemplateProjectInBubbleChain(TemplateProject templateProject) {
        // The chain runs from another project to the primary project, then to the smart objects
        // project, and ends there.
        if (templateProject.IsSmartObjectTemplateProject) {
            return null;
        }
        if (templateProject.IsPrimaryTemplateProject) {
            var smartObjectsTemplateProject = SmartObjectsTemplateProject;
            return smartObjectsTemplateProject;
        }
        var primaryTemplateProject = PrimaryTemplateProject;
        return primaryTemplateProject;
    }

//-------------------------------------------------------------
//  Properties
//-------------------------------------------------------------

    /// <summary>Gets the primary template project.</summary>
    /// <value>The primary template project.</value>
    public TemplateProject PrimaryTemplateProject {
        get { 
            return WebProject.Settings.PrimaryTemplateLink.TemplateProject; 
        }
    }

    /// <summary>Gets a copy of all the template projects.</summary>
    public TemplateProject[] TemplateProjects {
        get {
            TemplateProject[] retVal;
            lock (_cacheLock) {
                retVal = GetCacheFor_AllTemplateProjects().ToArray();
            }
            return retVal;
        }
    }

    /// <summary>Gets the ActiveObjects TemplateProject.</summary>
    /// <value>The SmartObjects TemplateProject.</value>
    public TemplateProject SmartObjectsTemplateProject {
        get {
            // Loaded lazily on first access from the active objects folder and kept for the
            // manager's lifetime; it is not held in the cleared cache list.
            if (_smartObjectsTemplateProject == null) {
                _smartObjectsTemplateProject = new TemplateProject(this);
                _smartObjectsTemplateProject.Load(new FileOrDirectoryInfo(Host.Current.ActiveObjectsFolder));
            }
            return _smartObjectsTemplateProject;
        }
    }

//------------------------
//  IActivatableCache
//------------------------
    bool IActivatableCache.IsCacheActive {
        get {
            // The cache counts as active only when both this manager's flag and application-level
            // caching are on.
            return _isCacheActive && Host.Current.ApplicationCacheManager.UseApplicationLevelCaching;
        }
        set {
            _isCacheActive = value;
            // The new setting is pushed to every cached project so that they follow the manager.
            lock (_cacheLock) {
                foreach (TemplateProject templateProject in GetCacheFor_AllTemplateProjects()) {
                    ((IActivatableCache)templateProject).IsCacheActive = value;
                }
            }
        }
    }

    void IActivatableCache.ClearCache() {
        ClearCacheFor_AllTemplateProjects();
    }

    DataCacheManagerStatusInformation IActivatableCache.StatusInformation {
        get {
            // No status information is provided for this cache.
            return null;
        }
    }

    private void ClearCacheFor_AllTemplateProjects() {
        lock (_cacheLock) {
            _cacheFor_AllTemplateProjects.Clear();
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1804:RemoveUnusedLocals", 
        MessageId = "cnt")]
    private List<TemplateProject> GetCacheFor_AllTemplateProjects() {
        int cnt = _cacheFor_AllTemplateProjects.Count;
        return _cacheFor_AllTemplateProjects;
    }

//------------------------
//  IDataCacheManagerNotification
//------------------------
    void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args) {
        /* ignore */
    }

    void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args) {
        // Starting from DateTime.MinValue, the first scavenge always clears; later ones clear only
        // after two hours have passed.
        if (_lastScavengeTime + _scavengeDelta < DateTime.Now) {
            ((IActivatableCache)this).ClearCache();
            _lastScavengeTime = DateTime.Now;
            _scavengeCount++;
        }
    }
}
} // end of namespace
