/*
 * Carries a stored or deleted paragraph's change over to the other paragraphs of its symlink
 * group. PropagateDeletion removes every paragraph that points to a deleted target.
 * PropagateStoreExisting copies the saved paragraph's content into the other paragraphs sharing
 * its target, or into the symlinks of a target. Both work from a BeforeParagraphInfo snapshot and
 * use an entry-point clone of the StoreInformation for the stores and deletes they cause.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks
{
    internal sealed class SymlinkParagraphPropagationController
    {
        public SymlinkParagraphPropagationController(WebProject project)
        {
            this._project = project;
        }

        public void PropagateDeletion(StoreInformation storeInformation, BeforeParagraphInfo beforeParagraphInfo)
        {
            // Only a paragraph that was a target before the delete has links to remove; deleting a
            // symlink removes nothing else.
            if (beforeParagraphInfo.IsTarget)
            {
                ParagraphSymlinkHelper
                    .GetParagraphIDsThatPointToParagraph(this._project, beforeParagraphInfo.ParagraphID, false)
                    .ForEach(symlinkParagraphID =>
                    {
                        WebParagraph symlinkParagraph =
                            this._project.ParagraphManager.GetParagraphByID(symlinkParagraphID);
                        // IDs whose paragraph can no longer be loaded are skipped.
                        if (symlinkParagraph != null)
                        {
                            // use a new instance of storeInformation, because it might be a deep ef context
                            RecyclerItemDeletionNotifier recyclerManager = new RecyclerItemDeletionNotifier(this._project);
                            recyclerManager.NotifyAboutToDelete(symlinkParagraph, false);

                            symlinkParagraph.Delete(storeInformation.CloneAsEntryPoint(false));
                        }
                    });
            }
        }

        public void PropagateStoreExisting(StoreInformation storeInformation, BeforeParagraphInfo beforeParagraphInfo)
        {
            List<WebParagraph> sourceParagraphs = new List<WebParagraph>();
            // The symlink case is checked first, so a paragraph recorded as both symlink and
            // target collects the links of its own target rather than those pointing to it.
            if (beforeParagraphInfo.IsSymlink)
            {
                sourceParagraphs.AddRange(
                    ParagraphSymlinkHelper.GetParagraphsThatPointToParagraph(this._project,
                        beforeParagraphInfo.TargetParagraphID, true));
            }
            else if (beforeParagraphInfo.IsTarget)
            {
                sourceParagraphs.AddRange(
                    ParagraphSymlinkHelper.GetParagraphsThatPointToParagraph(this._project,
                        beforeParagraphInfo.ParagraphID, true));
            }

            if (sourceParagraphs.Any())
            {
                // The paragraph is reloaded by ID to get its saved state; if it is gone, nothing
                // is copied.
                var paragraph = this._project.ParagraphManager.GetParagraphByID(beforeParagraphInfo.ParagraphID);
                // One entry-point clone is shared by every copy and store in this pass.
                StoreInformation si = storeInformation.CloneAsEntryPoint(false);
                if (paragraph is not null)
                {
                    bool isStandaloneTarget = paragraph.IsStandaloneTarget();
                    SymlinkCopyMode copyMode = isStandaloneTarget
                        ? SymlinkCopyMode.Content
                        : SymlinkCopyMode.Content;

                    // The saved paragraph is excluded so its content is never copied onto itself;
                    // in the symlink case it is among the paragraphs pointing to the target.
                    sourceParagraphs.Where(a => a.ID != paragraph.ID).ForEach(a =>
                    {
                        ParagraphSymlinkContentCopier.CopyContent(si, a, paragraph, copyMode);
                        a.Store(si);

                        // it is not needed to propagate symlink paragraph store in particular (symlink → target or target → symlink)
                        // because props other than the ones we take from the target are always taken from the link
                        // (like container info and order position) and those cases are handled already
                        // when the target store happened
                    });
                }
            }
        }

        private readonly WebProject _project;
    }
}
