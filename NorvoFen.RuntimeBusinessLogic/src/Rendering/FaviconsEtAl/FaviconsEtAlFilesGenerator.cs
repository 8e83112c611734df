using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FaviconsEtAl;

/// <summary>
/// Writes the site icons into the output root from the imported source image (favicon.* in the
/// project's favicons folder): favicon.ico, the PNG sizes browsers and home screens ask for, and,
/// for an SVG source, favicon.svg as it is. The imported alt32x32.png, where present, is the 32×32
/// icon. Without a source image nothing is written.
/// </summary>
internal sealed class FaviconsEtAlFilesGenerator
{
    /// <summary>File name and edge length of each PNG icon.</summary>
    internal static readonly (string FileName, int Size)[] PngIcons =
    {
        ("favicon-16x16.png", 16),
        ("favicon-32x32.png", 32),
        ("apple-touch-icon.png", 180),
        ("android-chrome-192x192.png", 192),
        ("android-chrome-512x512.png", 512),
    };

    internal const string IcoFileName = "favicon.ico";
    internal const string SvgFileName = "favicon.svg";

    private readonly WebProject _project;
    private readonly Layout _layout;
    private readonly StoreInformation _storeInformation;

    public FaviconsEtAlFilesGenerator(IRenderingCentral central, WebProject project, WebPage scopePage, StoreInformation storeInformation, Layout layout)
    {
        _project = project;
        _layout = layout;
        _storeInformation = storeInformation;
    }

    public FileInfo[] Generate()
    {
        var helper = new FaviconsEtAlHelper(_project);
        var sourceFilePath = helper.GetSourceImageFilePath();
        if (sourceFilePath == null)
        {
            return new FileInfo[0];
        }

        var result = new List<FileInfo>();
        if (string.Equals(Path.GetExtension(sourceFilePath), ".svg", System.StringComparison.OrdinalIgnoreCase))
        {
            // A vector source is served as it is; no raster image can be made from it here.
            var svg = getOutputFilePath(SvgFileName);
            svg.Directory?.Create();
            File.Copy(sourceFilePath, svg.FullName, true);
            result.Add(svg);
            return result.ToArray();
        }

        var alt32x32FilePath = helper.GetAlt32x32SourcePngImageFilePath();
        using (var source = Image.FromFile(sourceFilePath))
        using (var alt32x32 = alt32x32FilePath == null ? null : Image.FromFile(alt32x32FilePath))
        {
            var icoImages = new List<byte[]>();
            foreach (var (fileName, size) in PngIcons)
            {
                var png = makePng(size == 32 && alt32x32 != null ? alt32x32 : source, size);
                var filePath = getOutputFilePath(fileName);
                filePath.Directory?.Create();
                File.WriteAllBytes(filePath.FullName, png);
                result.Add(filePath);
                if (size <= 32)
                {
                    icoImages.Add(png);
                }
            }

            var ico = getOutputFilePath(IcoFileName);
            File.WriteAllBytes(ico.FullName, makeIco(icoImages, new[] { 16, 32 }));
            result.Add(ico);
        }

        return result.ToArray();
    }

    public Task<FileInfo[]> GenerateAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.Run(Generate, cancellationToken);
    }

    /// <summary>
    /// The file in the output root, as robots.txt lies there, always for the Output flavor.
    /// </summary>
    private FileInfo getOutputFilePath(string fileName)
    {
        return _project.PageManager.GetAbsolutePageOutputFilePath(
            new WebPage(_project.PageManager)
            {
                IsTemporaryInMemoryOnly = true,
                FolderName = "/",
                FileName = Path.GetFileNameWithoutExtension(fileName),
                FileType = Path.GetExtension(fileName),
                ProjectFolder = _project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible),
            },
            _layout,
            _storeInformation?.CloneAsOutputFlavor(OutputFlavor.Output) ?? new StoreInformation(OutputFlavor.Output));
    }

    /// <summary>
    /// The image scaled into a transparent square, keeping its proportions, as PNG.
    /// </summary>
    private static byte[] makePng(Image source, int size)
    {
        using var bitmap = new Bitmap(size, size, PixelFormat.Format32bppArgb);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.Transparent);
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            var scale = System.Math.Min((double)size / source.Width, (double)size / source.Height);
            var width = (int)System.Math.Round(source.Width * scale);
            var height = (int)System.Math.Round(source.Height * scale);
            graphics.DrawImage(source, (size - width) / 2, (size - height) / 2, width, height);
        }

        using var stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Png);
        return stream.ToArray();
    }

    /// <summary>
    /// An ICO file that holds the given PNG images (the ICO format allows PNG entries).
    /// </summary>
    private static byte[] makeIco(IList<byte[]> pngImages, IList<int> sizes)
    {
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write((short)0); // reserved
        writer.Write((short)1); // type: icon
        writer.Write((short)pngImages.Count);
        var offset = 6 + 16 * pngImages.Count;
        for (var i = 0; i < pngImages.Count; i++)
        {
            writer.Write((byte)(sizes[i] >= 256 ? 0 : sizes[i])); // width
            writer.Write((byte)(sizes[i] >= 256 ? 0 : sizes[i])); // height
            writer.Write((byte)0); // no palette
            writer.Write((byte)0); // reserved
            writer.Write((short)1); // colour planes
            writer.Write((short)32); // bits per pixel
            writer.Write(pngImages[i].Length);
            writer.Write(offset);
            offset += pngImages[i].Length;
        }
        foreach (var png in pngImages)
        {
            writer.Write(png);
        }
        writer.Flush();
        return stream.ToArray();
    }
}
