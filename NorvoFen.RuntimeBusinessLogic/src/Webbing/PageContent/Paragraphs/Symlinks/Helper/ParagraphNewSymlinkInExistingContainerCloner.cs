/*
 * Puts a copy of a plain paragraph into every container that symlinks the paragraph's parent
 * container, and then realigns the children's ordering. The paragraph must be neither a symlink
 * nor a symlink target, and its parent must be a target. All three checks throw ArgumentException
 * before anything is written. A single entry-point StoreInformation is shared by every copy and by
 * the final ContainerSymlinkChildrenSorter pass.
 */
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper
{
    internal sealed class ParagraphNewSymlinkInExistingContainerCloner
    {

        private WebProject project;

        public ParagraphNewSymlinkInExistingContainerCloner(WebProject project)
        {
            this.project = project;
        }

        public void CloneParagraphToSymlinkContainers(StoreInformation storeInformation, WebParagraph paragraphAsSymlinkTarget, WebContainer parentContainer)
        {
            if (paragraphAsSymlinkTarget.IsSymlink)
            {
                throw new System.ArgumentException($"Reihe {paragraphAsSymlinkTarget.ID} ist unerwartet ein Symlink.");
            }

            if (paragraphAsSymlinkTarget.IsTarget)
            {
                throw new System.ArgumentException($"Reihe {paragraphAsSymlinkTarget.ID} ist unerwartet ein Symlink-Ziel.");
            }

            if (!parentContainer.IsTarget)
            {
                throw new System.ArgumentException($"Übergeordnete Reihe {parentContainer.ID} von Reihe {paragraphAsSymlinkTarget.ID} ist unerwartet kein Symlink-Ziel.");
            }

            StoreInformation si = storeInformation.CloneAsEntryPoint(false);

            // Passing false leaves out the parent container itself, so only the symlink containers
            // receive a copy and the original parent is not given a duplicate.
            int[] containerIDs = ContainerSymlinkHelper.GetContainerIDsThatPointToContainer(project, parentContainer.ID, false);

            containerIDs.ForEach(new System.Action<int>(delegate (int symlinkContainerID)
            {
                WebContainer currentParentContainer = project.ContainerManager.GetContainerByID(symlinkContainerID);
                // When a symlink container ID no longer resolves to a container, page becomes
                // null. That null is handed to CanAddParagraphToPage, which decides whether the
                // copy happens.
                WebPage page = currentParentContainer?.Page;

                if (SymlinkParagraphCopyController.CanAddParagraphToPage(paragraphAsSymlinkTarget, page))
                {
                    // A fresh Clone is made on each iteration, so each symlink container gets its
                    // own paragraph object. The original paragraph is passed as the source for the
                    // deep copy, including assets.
                    ParagraphCloneController.CopyAndStoreDeepIncludingAssets(paragraphAsSymlinkTarget.Clone(si, project),
                        paragraphAsSymlinkTarget, page, currentParentContainer, si, true);
                }
            }));

            // Runs only after the loop, so the sorter sees every copy created above when it
            // processes the target container's children.
            ContainerSymlinkChildrenSorter sorter = new ContainerSymlinkChildrenSorter(project);
            sorter.SortChildren(parentContainer, si);
        }

    }
}
