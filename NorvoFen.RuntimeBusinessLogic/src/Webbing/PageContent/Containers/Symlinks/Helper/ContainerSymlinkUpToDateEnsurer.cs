/*
 * Pushes a container's current state out to every container that symlinks to it. For each symlink,
 * the container's own content is copied first, and then its paragraphs are matched against the
 * target's paragraphs by TargetParagraphID. Missing paragraphs are created as symlink copies,
 * matched ones are refreshed, and extra ones are deleted. All writes use a cloned StoreInformation
 * set up for mass symlink operations. The processed-container marks are kept on the caller's
 * StoreInformation, so they persist across calls that share it.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using static MoreLinq.Extensions.ForEachExtension;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper
{
    public static class ContainerSymlinkUpToDateEnsurer
    {
        #region === Interface ===

        public static void EnsureSymlinksContentsUpToDateWithSymlinkTarget(
            WebContainer symlinkTargetContainer,
            StoreInformation storeInformation,
            bool allowChangeCopyMode)
        {
            // Find symlinks
            WebParagraphCollection symlinkTargetParagraphs = symlinkTargetContainer.Paragraphs;
            var containersThatPointToOriginality = ContainerSymlinkHelper.GetContainersThatPointToContainer(symlinkTargetContainer.WebProject, symlinkTargetContainer.ID, false);
            // The clone is not an entry point. It keeps the order-position-or-visibility-only
            // setting of the caller, and copyMode follows the same setting.
            StoreInformation si = storeInformation.CloneAsEntryPoint(false);
            si.ConfigureForMassSymlinkOperations(storeInformation.SymlinkRelated.IsOrderPositionOrVisibilityOnly);
            SymlinkCopyMode copyMode = si.SymlinkRelated.IsOrderPositionOrVisibilityOnly ? SymlinkCopyMode.OrderPositionAndCo : SymlinkCopyMode.Everything;
            // Do
            containersThatPointToOriginality.ForEach(symlinkContainer =>
                {
                    // Checked and marked on the caller's storeInformation, not on si, so a
                    // container reached again through nested or repeated updates is processed only
                    // once.
                    if (storeInformation.SymlinkRelated.WasContainerProcessed(symlinkContainer.ID))
                        return; // C# lambda-continue
                    storeInformation.SymlinkRelated.MarkContainerAsProcessed(symlinkContainer.ID);
                    // Copy container content
                    SymlinkCopyMode containerCopyMode = allowChangeCopyMode ? copyMode & ~SymlinkCopyMode.OrderPositionAndCo : copyMode;
                    ContainerSymlinkContentCopier.CopyContent(
                        si,
                        symlinkContainer,
                        symlinkTargetContainer,
                        containerCopyMode);
                    // Find symlinks
                    WebParagraphCollection symlinkParagraphs = symlinkContainer.Paragraphs;
                    // Copy existing missing paragraphs
                    foreach (var symlinkTargetParagraph in symlinkTargetParagraphs)
                    {
                        // A symlink paragraph belongs to a target paragraph when its
                        // TargetParagraphID equals that paragraph's ID.
                        var matchingSymlinkParagraph = System.Linq.Enumerable.FirstOrDefault(symlinkParagraphs, a => a.TargetParagraphID == symlinkTargetParagraph.ID);
                        // Not found? Create
                        if (matchingSymlinkParagraph == null)
                        {
                            WebParagraph clone = symlinkTargetParagraph.Clone(si, symlinkTargetParagraph.WebProject);
                            // The new symlink paragraph is placed on the symlink container's page
                            // and inside the symlink container, linked back to the target
                            // paragraph.
                            ParagraphCloneController.CopyAndStoreDeepIncludingAssets(clone, symlinkTargetParagraph, symlinkContainer.Page, symlinkContainer, si,
                                asSymlink: true);
                        }
                        // Found? Update
                        else
                        {
                            // The refresh is driven from the target paragraph, so it updates all
                            // of that paragraph's symlinks, not only the match in this container.
                            ParagraphSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget(symlinkTargetParagraph, si, false);
                        }
                    }
                    // Delete unnecessary ones
                    var itemsToDelete = new List<WebParagraph>();
                    // Deletions are collected first and carried out after the loop, so
                    // symlinkParagraphs is not modified while it is being enumerated.
                    foreach (var symlinkParagraph in symlinkParagraphs)
                    {
                        var matchingOriginality = System.Linq.Enumerable.FirstOrDefault(symlinkTargetParagraphs, a => a.ID == symlinkParagraph.TargetParagraphID);
                        if (matchingOriginality == null)
                            itemsToDelete.Add(symlinkParagraph);
                    }
                    itemsToDelete.ForEach(a => a.Delete(si));
                }
            );
        }

        #endregion // === Interface ===
    }
}
