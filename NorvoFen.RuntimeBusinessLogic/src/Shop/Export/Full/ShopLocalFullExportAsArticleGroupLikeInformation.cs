/*
 * Holds the project, destination folder and chosen page, article and asset IDs that a full export
 * reads.
 */
using System.Collections.Generic;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Export.Full
{
  class ShopLocalFullExportAsArticleGroupLikeInformation
  {
    public Cancelable Cancelable { get; set; }

    public WebProject Project { get; set; }

    /// <summary>
    /// Export creates this folder if needed, then writes content.xml, articlegroup.json and a media
    /// subfolder into it.
    /// </summary>
    public DirectoryInfo DestinationFolderPath { get; set; }

    // pages
    public IList<int> Pages { get; set; }

    // articles
    public IList<int> Articles { get; set; }

    // assets
    public IList<int> FileAssets { get; set; }

    /// <summary>
    /// Resolved through the project's asset manager; images found on exported pages are added
    /// unless their ID is already here.
    /// </summary>
    public IList<int> ImageAssets { get; set; }
  }
}
