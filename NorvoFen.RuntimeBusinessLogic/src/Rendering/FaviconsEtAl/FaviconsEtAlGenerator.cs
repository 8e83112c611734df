/*
 * Builds the favicon-related files for one project, scope page and layout, then publishes the
 * matching HTML fragments as global web attributes. Each public method works in two steps: a
 * FaviconsEtAlFilesGenerator writes the files, then a FaviconsEtAlHtmlFragmentGenerator produces
 * fragments that are stored on the project. The same five inputs are passed to both helper
 * generators, and the file infos from the first step are the return value.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FaviconsEtAl;

public sealed class FaviconsEtAlGenerator
{
    private IRenderingCentral _central;
    private WebProject _project;
    private WebPage _scopePage;
    private Layout _layout;
    private readonly StoreInformation _storeInformation;

    public FaviconsEtAlGenerator(
        IRenderingCentral central,
        WebProject project,
        WebPage scopePage,
        StoreInformation storeInformation,
        Layout layout)
    {
        _central = central;
        _project = project;
        _scopePage = scopePage;
        _layout = layout;
        // Holds the result of storeInformation.Clone(), or null when no store information is
        // given.
        _storeInformation = storeInformation?.Clone();
    }

    public FileInfo[] CreateFaviconsEtAlFilesAndHtmlFragment()
    {
        var fileInfos = generateFaviconsEtAlFiles();
        // Runs only if file generation returned without throwing, so attributes are never updated
        // after a failed file step.
        generateFaviconsEtAlHtmlFragment();
        return fileInfos;
    }

    public async Task<FileInfo[]> CreateFaviconsEtAlFilesAndHtmlFragmentAsync(CancellationToken cancellationToken = default)
    {
        // Cancellation is checked before the file step and again before the fragment step. The
        // fragment step runs synchronously and cannot be cancelled once it has started.
        cancellationToken.ThrowIfCancellationRequested();
        var fileInfos = await generateFaviconsEtAlFilesAsync(cancellationToken).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();
        generateFaviconsEtAlHtmlFragment();
        return fileInfos;
    }

    private FileInfo[] generateFaviconsEtAlFiles()
    {
        var filesGenerator = new FaviconsEtAlFilesGenerator(_central, _project, _scopePage, _storeInformation, _layout);
        return filesGenerator.Generate();
    }

    private Task<FileInfo[]> generateFaviconsEtAlFilesAsync(CancellationToken cancellationToken)
    {
        var filesGenerator = new FaviconsEtAlFilesGenerator(_central, _project, _scopePage, _storeInformation, _layout);
        return filesGenerator.GenerateAsync(cancellationToken);
    }

    private void generateFaviconsEtAlHtmlFragment()
    {
        var fragmentGenerator = new FaviconsEtAlHtmlFragmentGenerator(_central, _project, _scopePage, _storeInformation, _layout);
        // Each fragment becomes a global attribute named after its file. For example, a fragment
        // with FileName "head" is stored as "favicons_head", and it is written only when its
        // content differs, as the SetGlobalAttributeIfModified call indicates.
        foreach (var frag in fragmentGenerator.Generate())
        {
            var attributename = "favicons_" + frag.FileName;
            var wam = new WebAttributeManager(_project);
            wam.SetGlobalAttributeIfModified(attributename, frag.Content);
        }
    }
}
