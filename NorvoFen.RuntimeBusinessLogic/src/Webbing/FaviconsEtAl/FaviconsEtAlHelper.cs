/*
 * Manages the two source images in the project's favicon media folder. The main image is stored as
 * "favicon" plus its original extension, and an alternative image as "alt32x32.png". The getters
 * return the first matching file, or null when the folder is unset or does not exist. Each import
 * deletes the existing files with the same prefix, copies the given file into place, and records
 * the import time on a FaviconsEtAlController for the project. The main import also shrinks raster
 * images larger than 1024 pixels on either side, while SVG and WebP files stay as copied.
 */
using ZetaShortPaths;
using System.Drawing;
using MoreLinq;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Rendering.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Tools.Imaging;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl;

public sealed class FaviconsEtAlHelper
{
    private readonly WebProject _project;

    private const string FileNamePrefix = "favicon";
    private const string FileNameAlt32x32PngPrefix = "alt32x32";

    public FaviconsEtAlHelper(WebProject project) => _project = project;

    public string? GetSourceImageFilePath()
    {
        DirectoryInfo? transferDirectory = _project.SettingsGeneral.MediaFaviconsEtAlFolder;
        if (transferDirectory is null || !transferDirectory.Exists)
        {
            return null;
        }

        // The wildcard matches any extension; if several files match, the first one returned is
        // used.
        FileInfo? file = transferDirectory.SafeGetFiles($"{FileNamePrefix}.*").FirstOrDefault();

        return file?.FullName;
    }

    public string? GetAlt32x32SourcePngImageFilePath()
    {
        DirectoryInfo? transferDirectory = _project.SettingsGeneral.MediaFaviconsEtAlFolder;
        if (transferDirectory is null || !transferDirectory.Exists)
        {
            return null;
        }

        FileInfo? file = transferDirectory.SafeGetFiles($"{FileNameAlt32x32PngPrefix}.png").FirstOrDefault();

        return file?.FullName;
    }

    public void ImportAlt32x32SourcePngImage(string alt32x32PngFilePath)
    {
        // Empty paths return here. The whitespace branch below is therefore reached only by
        // whitespace-only input such as " ", which removes the existing alternative image.
        if (string.IsNullOrEmpty(alt32x32PngFilePath))
        {
            return;
        }

        DirectoryInfo? transferDirectory = _project.SettingsGeneral.MediaFaviconsEtAlFolder;
        // The folder is created if needed before any delete or copy.
        transferDirectory.CheckCreate();

        if (string.IsNullOrWhiteSpace(alt32x32PngFilePath))
        {
            transferDirectory.SafeGetFiles($"{FileNameAlt32x32PngPrefix}.*").ForEach(f => f.SafeDelete());

            new FaviconsEtAlController(_project).LatestImportDate = DateTime.Now;

            return;
        }

        // expecting absolute
        if (!File.Exists(alt32x32PngFilePath))
        {
            return;
        }

        FileInfo? target = transferDirectory.CombineFile($"{FileNameAlt32x32PngPrefix}.png");
        // Importing the file that already sits at the target path returns early; otherwise the
        // deletion below would remove the source before it is copied.
        if (target.FullName.EqualsNoCase(alt32x32PngFilePath))
        {
            return;
        }

        transferDirectory.SafeGetFiles($"{FileNameAlt32x32PngPrefix}.*").ForEach(f => f.SafeDelete());

        // The source may itself have been one of the deleted files, for example alt32x32.jpg in
        // the same folder, in which case it is gone now and the import stops.
        if (!File.Exists(alt32x32PngFilePath))
        {
            return;
        }

        // The overwrite flag lets the copy replace a target that still exists.
        File.Copy(alt32x32PngFilePath, target?.FullName ?? string.Empty, true);

        var controller = new FaviconsEtAlController(_project);
        controller.LatestImportDate = DateTime.Now;
    }

    public void ImportSourceImage(string imageFilePath)
    {
        if (string.IsNullOrEmpty(imageFilePath))
        {
            return;
        }

        DirectoryInfo? transferDirectory = _project.SettingsGeneral.MediaFaviconsEtAlFolder;

        // The target keeps the source's extension, so "logo.svg" is stored as "favicon.svg".
        string fileName = FileNamePrefix + ZspPathHelper.GetExtension(imageFilePath);
        FileInfo? target = transferDirectory.CombineFile(fileName);

        // Importing the file already in place does nothing and leaves the import date unchanged.
        if (target.FullName.EqualsNoCase(imageFilePath))
        {
            return;
        }

        transferDirectory.CheckCreate();
        transferDirectory.SafeGetFiles($"{FileNamePrefix}.*").ForEach(f => f.SafeDelete());

        // A source such as "favicon.old.png" inside the folder matches "favicon.*" and is deleted
        // above, so the copy is skipped.
        if (!File.Exists(imageFilePath))
        {
            return;
        }

        File.Copy(imageFilePath, target?.FullName ?? string.Empty, true);

        // SVG and WebP files are never measured or scaled.
        if (!target.IsSvgImage() && !ProducerImageHelper.IsWebPImageFilePath(target?.FullName))
        {
            var maxSize = new Size(1024, 1024);
            if (target is not null)
            {
                Size imageSize = ImageHelper.GetImageDimensions(target);
                // The comparison is strict. A 2048x1000 image exceeds in width and is handed to
                // the scaler with 1024x1024 bounds, while a 1024x1024 image stays untouched.
                if (imageSize.Width > maxSize.Width || imageSize.Height > maxSize.Height)
                {
                    using Image? image = ImageHelper.LoadImage(target);
                    using Image? scaledImage = Ralvenor.EnterpriseLibrary.Tools.ImageScaler.ReduceSizeProportionally(image, maxSize.Width, maxSize.Height);
                    // The scaled image overwrites the copied file in place.
                    ImageHelper.SaveImage(scaledImage, target);
                }
            }
        }

        // The import time is recorded only after the file is copied and, if needed, scaled.
        var controller = new FaviconsEtAlController(_project);
        controller.LatestImportDate = DateTime.Now;
    }
}
