/*
 * Options for PageWriter: container writer options passed on for every page's containers, and a
 * callback receiving each written page with its referenced assets.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal sealed class PageWriterInformation
{
    public ContainerWriterInformation ContainerhWriterInformation { get; set; } = null!;
    public Action<WebPage, IList<WebAsset>>? AfterProcessedPage { get; set; }
}
