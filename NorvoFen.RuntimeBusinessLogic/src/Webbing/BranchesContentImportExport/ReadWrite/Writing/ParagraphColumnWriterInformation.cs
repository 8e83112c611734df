/*
 * Options for ParagraphColumnWriter: an optional article filter where null keeps all, options
 * passed on to ArticleWriter, and a callback receiving each written column with the assets found
 * in its texts.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.Writing;

internal sealed class ParagraphColumnWriterInformation
{
    public Func<WebArticle, bool>? ShouldProcessArticle { get; set; }
    public ArticleWriterInformation? ArticleWriterInformation { get; set; }
    public Action<WebParagraphColumn, IList<WebAsset>>? AfterProcessedParagraphColumn { get; set; }
}
