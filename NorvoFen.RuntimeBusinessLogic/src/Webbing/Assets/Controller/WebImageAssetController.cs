/*
 * Works out the file names, physical output paths and web paths of one image asset and its
 * width-specific thumbnails, and copies the asset into another web project. Every path method
 * first resolves the template link for the given template project, swapping in the primary
 * project's link when that link uses shared asset files, and then builds under its media/images or
 * media/images/thumbnails folder. Thumbnail names come from the visual output file name with
 * "-width" before the extension. CheckCreateImageAssetThumbnail renders thumbnails per output
 * flavor through CheckSaveImage, records their paths on the asset and stores it, and
 * GetImageAssetThumbnailImageOutputFilePaths later reads those recorded paths back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using ZetaLongPaths;

using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;

using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Controller
{
  public class WebImageAssetController : WebAssetWithPhysicalFileController
  {
    /// <summary>
    /// Taken from the asset when the controller is built, so later changes to the asset's
    /// WebProject are not seen here.
    /// </summary>
    private readonly WebProject _webProject;
    private readonly WebImageAsset _imageAsset;

    public WebImageAssetController(WebImageAsset imageAsset)
        : base(imageAsset)
    {
      _imageAsset = imageAsset;
      _webProject = imageAsset.WebProject;
    }

    public string AutoGenerateImageFileName(int runningImportIndex, string originalFileName,
                                            string prefixText, string variableText, string postfixText)
    {
      // Whitespace and then colons are trimmed and one colon is put back, so the text becomes the
      // format specifier of the {0} slot; for example "::D3 " becomes ":D3".
      variableText = variableText.Trim().Trim(new char[] {':'});
      if (!string.IsNullOrEmpty(variableText))
      {
        variableText = ":" + variableText;
      }
      prefixText = ProducerStringHelper.MakeValidFileName(prefixText, new char[0], false);
      postfixText = ProducerStringHelper.MakeValidFileName(postfixText, new char[0], false);

      // Doubled braces give literal braces, so prefix "img_", variable ":D3" and empty postfix
      // give "img_{0:D3}".
      string formatString = string.Format("{0}{{0{1}}}{2}", prefixText, variableText, postfixText);

      // The pattern finds each "$Date(format)" placeholder and replaces it with the current date
      // in that format.
      MatchCollection matches = Regex.Matches(formatString, @"\$Date\((.*?)\)");
      List<Group> matchGroups;
      foreach (Match match in matches)
      {
        matchGroups = ProducerStringHelper.GetEffectiveMatchGroups(match);
        // Each match is replaced in the format string before the counter is filled in, so the date
        // is fixed for all attempts of the loop below.
        formatString = formatString.Replace(match.Value, DateTime.Now.ToString(matchGroups[1].Value));
      }
      int innerCounter = 0;
      string prelimDestFileName;
      while (true)
      {
        // The counter is one-based: runningImportIndex 0 with "img_{0:D3}" and original "a.png"
        // gives "img_001.png" on the first attempt.
        prelimDestFileName = string.Format(formatString, runningImportIndex + 1);
        string prelimDestFileNameExt = prelimDestFileName + PathHelper.GetExtension(originalFileName);
        string prelimUniqueDestFileName = LookupUniqueDestinationFileName(prelimDestFileNameExt);
        // The name is taken only when the unique-name lookup returns it unchanged (ignoring case);
        // otherwise the index is raised and the next number is tried.
        if (string.Compare(prelimDestFileNameExt, prelimUniqueDestFileName, StringComparison.OrdinalIgnoreCase) == 0)
        {
          break;
        }
        // The check comes before the increment, so the 1002nd failed attempt ends the loop and a
        // new GUID string becomes the base name.
        if (innerCounter > 1000)
        {
          prelimDestFileName = Guid.NewGuid().ToString();
          break;
        }
        runningImportIndex++;
        innerCounter++;
      }
      // The extension of the original file is appended in both exit paths of the loop.
      return prelimDestFileName + PathHelper.GetExtension(originalFileName);
    }

    public ZlpFileInfo GetImageAssetOutputFilePath(
        TemplateWebbingConnection.WebSettingsTemplateLink templateLink,
        Rendering.Flavoring.OutputInformation outputInformation)
    {
      // The output media images folder comes from the given template link for this output; the
      // file name is the asset's visual output name.
      string s = PathHelper.Combine(templateLink.GetOutputMediaImagesFolder(outputInformation).FullName,
                                             _imageAsset.VisualOutputFileName);
      var result = new ZlpFileInfo(s);
      return result;
    }

    public string GetImageAssetAbsoluteVirtualFilePath(
        Template.Core.Entities.TemplateProject templateProject)
    {
      TemplateWebbingConnection.WebSettingsTemplateLink templateLink =
          _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
      // for asset, this should never happen
      if (templateLink == null)
        throw new NullReferenceException();

      // Shared asset files live only under the primary template project, so its link replaces the
      // current one before any path is built.
      if (templateLink.UseSharedAssetFiles)
      {
        templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(_webProject.SettingsTemplateLink.PrimaryTemplateProject);
        // for primary project, this should never happen
        if (templateLink == null)
          throw new NullReferenceException();
      }

      // The result is rooted at "/" and ends in media/images/<visual name>, with slashes
      // normalized and then partially URL-encoded.
      string virtualFilePath = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, @"media/images/",
                                                         _imageAsset.VisualOutputFileName);
      string s = virtualFilePath;
      s = PathHelper.ConvertBackSlashsToForwardSlashs(s);
      s = s.UrlEncode(
          Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding.PartialUrlEncode,
          Encoding.Default);
      return s;
    }

    public string GetImageAssetRelativeVirtualFilePath(
        Template.Core.Entities.TemplateProject templateProject,
        Pages.WebPage page)
    {
      TemplateWebbingConnection.WebSettingsTemplateLink templateLink =
          _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
      if (templateLink == null)
        throw new NullReferenceException();

      if (templateLink.UseSharedAssetFiles)
      {
        templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(_webProject.SettingsTemplateLink.PrimaryTemplateProject);
        // for primary project, this should never happen
        if (templateLink == null)
          throw new NullReferenceException();
      }

      // This is the asset's absolute virtual path; it is turned below into a path relative to the
      // page's own output file.
      string absIboAssetFilePath = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, @"media/images", _imageAsset.VisualOutputFileName);
      // we can assume a file /static/img1.png
      // and a file /dynamic/default.aspx

      string manualIboRelativeFilePath =
          _webProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateProject, true);
      // The page path comes from the page manager for this page and template project, so the
      // result only links correctly from that page's output location.
      string s = _webProject.PageManager.GetRelativePathFromTo(manualIboRelativeFilePath, absIboAssetFilePath);
      s = PathHelper.ConvertBackSlashsToForwardSlashs(s);

      s = s.UrlEncode(
          Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding.PartialUrlEncode,
          Encoding.Default);

      return s;
    }

    public ZlpFileInfo GetTemporaryImageFilePath()
    {
      // The temporary file keeps the source file's extension so image-format detection by
      // extension still works on it.
      string extension = PathHelper.GetExtension(_imageAsset.SourceFilePath.FullName);
      return PathHelper.GetTempFileName(extension);
    }

    public WebImageAsset ImportImageAssetToOtherWebProject(string objectIDPrefix, WebProject destinationWebProject,
                                                           IDictionary<int, int> mapOldToNewCategoryID,
                                                           Rendering.Flavoring.OutputInformation outputInformation)
    {
      // The clone is made without its physical file; the source file is copied at the end, after
      // the new asset is stored.
      WebImageAsset newWebImageAsset = _imageAsset.Clone(WebAssetWithPhysicalFile.CloneOptions.NoPhysicalFile,
                                                         outputInformation);
      newWebImageAsset.WebProject = destinationWebProject;
      // Categories missing from the map keep whatever category ID the clone carries.
      if (mapOldToNewCategoryID.ContainsKey(_imageAsset.CategoryID))
        newWebImageAsset.CategoryID = mapOldToNewCategoryID[_imageAsset.CategoryID];

      // Handle ObjectID
      string newObjectID = string.Format("{0}${1}", objectIDPrefix, _imageAsset.ObjectID);
      if (destinationWebProject.AssetManager.IsAssetObjectIDInUse(newObjectID))
      {
        // create new ID
        newWebImageAsset.ResetObjectID();
      }
      else
      {
        newWebImageAsset.ObjectID = newObjectID;
      }

      // Handle SourceFileName
      string preferredSourceFileName = string.Format("{0}_{1}", objectIDPrefix, _imageAsset.SourceFileName);
      // The name is set first so that SourceFilePath resolves to the new asset's folder, which is
      // then searched for a free name, e.g. "imp_logo.png".
      newWebImageAsset.SourceFileName = preferredSourceFileName;
      ZlpFileInfo uniqueNewSourceFileInfo = _imageAsset.SourceFilePath.GenerateUniqueDstFilePath(
          newWebImageAsset.SourceFilePath.Directory, FileUniqueMode.None);
      newWebImageAsset.SourceFileName = uniqueNewSourceFileInfo.Name;

      // Handle VisualOutputFileName
      newWebImageAsset.VisualOutputFileName = new WebImageAssetController(newWebImageAsset).LookupUniqueDestinationFileName(_imageAsset.VisualOutputFileName);

      newWebImageAsset.Store(outputInformation);

      // A missing source file is skipped, leaving the stored asset without a physical copy.
      if (_imageAsset.SourceFilePath.Exists)
      {
        _imageAsset.SourceFilePath.CopyFile(uniqueNewSourceFileInfo, null);
      }

      return newWebImageAsset;
    }

    public IEnumerable<ZlpFileInfo> GetImageAssetThumbnailImageOutputFilePaths(Rendering.Flavoring.OutputInformation outputInformation)
    {
      var fileList = new List<ZlpFileInfo>();

            // These names were recorded relative to a flavor's output base folder by
            // CheckCreateImageAssetThumbnail, so they are combined with that folder again here.
            string[] thumbnailImageFileNames = _imageAsset.ThumbnailImageFileNames;
      if (thumbnailImageFileNames != null && thumbnailImageFileNames.Length > 0)
      {
        foreach (string thumbnailImageFileName in thumbnailImageFileNames)
        {
          string p =
              PathHelper.Combine(
                  new Rendering.Flavoring.FlavorManager(_webProject).GetOutputBaseFolderPath(outputInformation).FullName,
                  thumbnailImageFileName);
          var fi = new ZlpFileInfo(p);
          // Recorded names whose files no longer exist are left out.
          if (fi.Exists)
            fileList.Add(fi);
        }
      }

      // Callers get null, not an empty sequence, when no thumbnail file exists.
      if (fileList.Count <= 0)
        return null;

      return fileList.ToArray();
    }

    /// <summary>
    /// Gives the physical thumbnail file for one width and flavor: flavor output base folder, then
    /// the template link's raw base folder, then media\images\thumbnails\.
    /// </summary>
    private ZlpFileInfo GetImageAssetThumbnailOutputFilePath(
        Template.Core.Entities.TemplateProject templateProject,
        int thumbnailWidth,
        Rendering.Flavoring.OutputInformation outputInformation)
    {
      TemplateWebbingConnection.WebSettingsTemplateLink templateLink =
          _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
      if (templateLink.UseSharedAssetFiles)
      {
        templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(_webProject.SettingsTemplateLink.PrimaryTemplateProject);
      }

      string baseFolder = templateLink.RawOutputBaseFolder;
      baseFolder = PathHelper.Combine(baseFolder, @"media\images\thumbnails\");

      // Remember: This is not named according to the _imageAsset.SourceFilePath

      var vfp = new ZlpFileInfo(_imageAsset.VisualOutputFileName);

      // Visual name "photo.jpg" and width 200 give "photo-200.jpg".
      string thumbnailImageFileName = string.Format("{0}-{1}{2}",
                                                    vfp.FullName.GetFileNameWithoutExtension(),
                                                    thumbnailWidth,
                                                    vfp.Extension);

      baseFolder = PathHelper.Combine(baseFolder, thumbnailImageFileName);

      // The relative part is converted to backslashes before it is joined to the physical flavor
      // base folder.
      baseFolder = PathHelper.ConvertForwardSlashsToBackSlashs(baseFolder);

      baseFolder =
          PathHelper.Combine(
              new Rendering.Flavoring.FlavorManager(_webProject).GetOutputBaseFolderPath(outputInformation).FullName,
              baseFolder);
      var outputFile = new ZlpFileInfo(baseFolder);

      return outputFile;
    }

    public string GetImageAssetThumbnailAbsoluteVirtualFilePath(
        Template.Core.Entities.TemplateProject templateProject, int thumbnailWidth)
    {
      TemplateWebbingConnection.WebSettingsTemplateLink templateLink =
          _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
      if (templateLink == null)
        throw new NullReferenceException();

      if (templateLink.UseSharedAssetFiles)
      {
        templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(_webProject.SettingsTemplateLink.PrimaryTemplateProject);
        // for primary project, this should never happen
        if (templateLink == null)
          throw new NullReferenceException();
      }

      // Same link resolution as the other virtual path methods; the thumbnail name is built just
      // as in the physical path method so both point to the same file.
      string ivfp = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, @"media/images/thumbnails/");

      string visualOutputFileName = _imageAsset.VisualOutputFileName;
      string thumbnailImageFileName = string.Format("{0}-{1}{2}",
                                                    visualOutputFileName.GetFileNameWithoutExtension(),
                                                    thumbnailWidth,
                                                    visualOutputFileName.GetExtension());

      ivfp = PathHelper.CombineVirtual(ivfp, thumbnailImageFileName);

      ivfp = PathHelper.ConvertBackSlashsToForwardSlashs(ivfp);

      ivfp = ivfp.UrlEncode(
          Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding.PartialUrlEncode,
          Encoding.Default);

      return ivfp;
    }

    public string GetImageAssetThumbnailRelativeVirtualFilePath(
        Template.Core.Entities.TemplateProject templateProject,
        Pages.WebPage page, int thumbnailWidth)
    {
      TemplateWebbingConnection.WebSettingsTemplateLink templateLink =
          _webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
      if (templateLink == null)
        throw new NullReferenceException();

      if (templateLink.UseSharedAssetFiles)
      {
        templateLink = _webProject.SettingsTemplateLink.LookupTemplateLink(_webProject.SettingsTemplateLink.PrimaryTemplateProject);
        // for primary project, this should never happen
        if (templateLink == null)
          throw new NullReferenceException();
      }

      // Absolute thumbnail path, later made relative to the page's output file as in
      // GetImageAssetRelativeVirtualFilePath.
      string absIboAssetFilePath = PathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, @"media/images/thumbnails/");

      string visualOutputFileName = _imageAsset.VisualOutputFileName;
      string thumbnailImageFileName = string.Format("{0}-{1}{2}",
                                                    visualOutputFileName.GetFileNameWithoutExtension(),
                                                    thumbnailWidth,
                                                    visualOutputFileName.GetExtension());

      absIboAssetFilePath = PathHelper.CombineVirtual(absIboAssetFilePath, thumbnailImageFileName);

      // we can assume a file /static/img1.png
      // and a file /dynamic/default.aspx

      string s =
          _webProject.PageManager.GetRelativePathFromTo(
              _webProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateProject, true),
              absIboAssetFilePath);
      s = PathHelper.ConvertBackSlashsToForwardSlashs(s);

      s = s.UrlEncode(
          Ralvenor.VoyagerLibrary.Common.IO.PathHelper.UrlEncoding.PartialUrlEncode,
          Encoding.Default);
      return s;
    }

    /// <summary>
    /// Returns false at once when the source image is missing, and then no dependency is reported
    /// for any flavor.
    /// </summary>
    public bool CheckCreateImageAssetThumbnail(
        Template.Core.Entities.TemplateProject templateProject,
        int thumbnailWidth,
        Rendering.Flavoring.OutputInformation outputInformation)
    {
      ZlpFileInfo ifp = _imageAsset.SourceFilePath;

      if (!ifp.Exists)
        return false;

      bool createdSomeone = false;

      // Each output flavor gets its own thumbnail file, so the same width is rendered once per
      // flavor.
      foreach (Rendering.Flavoring.OutputInformation flavorOutputInformation in outputInformation.OutputFlavorOutputInformationArray)
      {
        ZlpFileInfo ofp =
            GetImageAssetThumbnailOutputFilePath(templateProject, thumbnailWidth, flavorOutputInformation);

        bool doCreateFile;
        if (ofp.Exists)
        {
          // An existing thumbnail is redone only when the source file is newer than it.
          doCreateFile = ProducerFileHelper.IsFileOneNewerThanFileTwo(ifp, ofp);
        }
        else
        {
          doCreateFile = true;
        }

        if (doCreateFile)
        {
          // The image is scaled to the requested width with proportional height before saving.
          System.Drawing.Image img = Ralvenor.EnterpriseLibrary.Tools.ImageHelper.LoadImage(ifp.FullName);
          img = Ralvenor.EnterpriseLibrary.Tools.ImageScaler.ReduceSizeProportionallyX(img, thumbnailWidth);
          CheckSaveImage(img, ofp);

          // The dependency manager is told about the file in both branches, so a kept, up-to-date
          // thumbnail is registered like a new one.
          _webProject.DependencyManager.NotifyFileCreated(ofp, flavorOutputInformation);
          // The stored name is relative to the flavor's output base folder, which is the form
          // GetImageAssetThumbnailImageOutputFilePaths expects.
          string fileNameToCommit = PathHelper.GetRelativePath(ofp.FullName, new Rendering.Flavoring.FlavorManager(_webProject).GetOutputBaseFolderPath(flavorOutputInformation).FullName);
          _imageAsset.AddThumbnailImageFileName(fileNameToCommit);
          // The asset is stored once per flavor that regenerated a thumbnail, saving the added
          // file name.
          _imageAsset.Store(flavorOutputInformation);
        }
        else
        {
          _webProject.DependencyManager.NotifyFileCreated(ofp, flavorOutputInformation);
        }
        
        if (doCreateFile)
          createdSomeone = true;
      }

      // True when at least one flavor had its thumbnail regenerated.
      return createdSomeone;
    }

    public void CheckSaveImage(System.Drawing.Image image, ZlpFileInfo destinationFilePath)
    {
      ZlpDirectoryInfo di = destinationFilePath.Directory;
      // The target folder is created first and any old file deleted, so the save writes a fresh
      // file into an existing folder.
      ProducerFileHelper.CheckCreateFolder(di);
      destinationFilePath.FullName.SafeDeleteFile();

      // The output format follows the destination file's extension, not the format of the loaded
      // image.
      System.Drawing.Imaging.ImageFormat targetFormat =
          Ralvenor.EnterpriseLibrary.Tools.ImageHelper.GetImageFormatFromFileExtension(destinationFilePath.Extension);

      if (targetFormat == System.Drawing.Imaging.ImageFormat.Jpeg)
      {
        // The quality comes from the global attribute, with -1 as the fallback passed to the
        // conversion; any negative value means the plain save below.
        long quality = ConvertHelper.ToInt64(_webProject.AttributeManager.LookupGlobalAttributeValue("thumbnail_jpeg_encoder_quality"), -1L);
        if (quality >= 0)
        {
          // Only the upper end is clamped: 150 becomes 100, while 0 to 100 pass unchanged.
          quality = Math.Min(quality, 100);

          System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
          var parameters = new System.Drawing.Imaging.EncoderParameters(1);
          var myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, quality);
          parameters.Param[0] = myEncoderParameter;

          Ralvenor.EnterpriseLibrary.Tools.ImageHelper.SaveImage(image, destinationFilePath.FullName, parameters);
        }
        else
        {
          // Non-JPEG targets and JPEG without a configured quality are saved with the helper's
          // default settings.
          Ralvenor.EnterpriseLibrary.Tools.ImageHelper.SaveImage(image, destinationFilePath.FullName);
        }
      }
      else
      {
        Ralvenor.EnterpriseLibrary.Tools.ImageHelper.SaveImage(image, destinationFilePath.FullName);
      }
    }
  }
}
