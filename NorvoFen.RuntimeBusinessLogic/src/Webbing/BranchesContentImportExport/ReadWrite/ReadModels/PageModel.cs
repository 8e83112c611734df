/*
 * Holds one imported page with its settings and metadata. It also holds the nested content beneath
 * it: child pages of the same type, its attributes, and its containers, which in turn lead to
 * paragraphs, columns and articles. A whole page tree can therefore be represented by one root
 * PageModel.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

internal sealed class PageModel
{
    public PageType Type { get; set; }

    public DateTime ActiveBegin { get; set; }

    public DateTime ActiveEnd { get; set; }

    public bool AlwaysBuild { get; set; }

    public string Description { get; set; }

    public bool DontCachePageItems { get; set; }

    public DateTime ExpirationDate { get; set; }

    public string FileName { get; set; }

    public string FileType { get; set; }

    public string FolderName { get; set; }

    public bool IsActive { get; set; }

    public string Language2 { get; set; }

    public string ProjectFolderLanguage2 { get; set; }

    public string[] MetaKeywords { get; set; }

    public string Name { get; set; }

    public string ObjectID { get; set; }

    public bool SitemapFlag { get; set; }

    public bool TargetNoFollow { get; set; }

    public string TargetUrl { get; set; }

    public string TargetTarget { get; set; }

    public string TemplateFile { get; set; }

    public string Title { get; set; }

    public int ID { get; set; }

    public int ParentID { get; set; }

    public int OrderPosition { get; set; }

    public bool IsVisible { get; set; }

    public bool HideInTree { get; set; }

    public string RootFolderName { get; set; }

    public string BadUrlAddress { get; set; }

    public bool BadUrlNoFollow { get; set; }

    public string BadUrlTarget { get; set; }

    public string ProjectFolderTemplatePageObjectID { get; set; }

    public IEnumerable<Tuple<string, string>> Values { get; set; }

    public IEnumerable<Tuple<string, string>> DynamicSettings { get; set; }

    /// <summary>
    /// Recursive: each child is a full PageModel and may have children of its own.
    /// </summary>
    public IEnumerable<PageModel> ChildPages { get; set; }

    public IEnumerable<AttributeModel> Attributes { get; set; }

    /// <summary>
    /// Top of the page's content tree; each ContainerModel carries its paragraphs.
    /// </summary>
    public IEnumerable<ContainerModel> Containers { get; set; }
}
