using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;
using TemplateFileProcessor = NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing.TemplateFileProcessor;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;

/// <summary>
/// Writes the file of one bundle job (BundleRenderJobCreationController makes the jobs): its source files, already in
/// bundle order, one after the other into the job's target. Template code in each source runs first, and LESS
/// sources are compiled to CSS, as for single files. The bundle lies in the media folder, while its sources lie in
/// subfolders of the layout, so relative url(…) references of CSS sources get the source's subfolder.
/// </summary>
public sealed class BundleRenderCreationController
{
    private static readonly Regex urlRegex = new(@"url\(\s*(['""]?)([^'"")]+)\1\s*\)", RegexOptions.IgnoreCase);

    private readonly WebProject _project;
    private readonly IRenderingCentral _central;

    public BundleRenderCreationController(WebProject project, IRenderingCentral central)
    {
        _project = project;
        _central = central;
    }

    public void CreateBundle(Cancelable cancelable, RenderFileOperationJobInfo job)
    {
        var destination = new FileInfo(job.AbsolutePath2);
        var outputFlavor = job.StoreInformation?.OutputFlavor ?? OutputFlavor.Output;
        var isScript = destination.Extension.Equals(".js", StringComparison.OrdinalIgnoreCase);
        var bundles = job.Tag as List<BundleSourceInfo> ?? [];
        var processor = new TemplateFileProcessor(_central);

        var text = new StringBuilder();
        foreach (var sourceFilePath in job.AbsolutePaths1 ?? [])
        {
            cancelable.CheckThrowCancel();
            var source = new FileInfo(sourceFilePath);
            var content = TemplateFileProcessor.IsLessCssJob(source)
                ? processor.ProcessLessCssFile(source, destination, outputFlavor, writeDestinationFile: false)
                : processor.Process(File.ReadAllText(source.FullName, Encoding.UTF8), source, destination, outputFlavor);

            if (!isScript) content = rebaseUrls(content, relativeFolder(bundles, source));

            text.Append(content);
            // A script that ends without a semicolon must not run into the next one.
            text.Append(isScript ? ";\n" : "\n");
        }

        destination.Directory?.Create();
        File.WriteAllText(destination.FullName, text.ToString(), Encoding.UTF8);
    }

    private static string relativeFolder(IEnumerable<BundleSourceInfo> bundles, FileInfo source)
    {
        var bundle = bundles.FirstOrDefault(b => !string.IsNullOrEmpty(b.BaseFolderPath) &&
                                                 source.FullName.StartsWith(b.BaseFolderPath, StringComparison.OrdinalIgnoreCase));
        var relativeFilePath = bundle?.GetRelativeFilePath(source);
        return Path.GetDirectoryName(relativeFilePath ?? string.Empty)?.Replace('\\', '/') ?? string.Empty;
    }

    private static string rebaseUrls(string css, string folder)
    {
        if (string.IsNullOrEmpty(folder)) return css;
        return urlRegex.Replace(css, m =>
        {
            var url = m.Groups[2].Value.Trim();
            var isRelative = !url.StartsWith("/") && !url.StartsWith("#") && !url.Contains(":");
            return isRelative ? $"url({m.Groups[1].Value}{folder}/{url}{m.Groups[1].Value})" : m.Value;
        });
    }
}
