/*
 * Brings the symlink copies of a changed entity back in line with their target after an edit. The
 * public method acts only when the entity or one of its ancestors is a symlink or a target. It
 * then runs the local check function either at once or as a queued thread pool work item. check
 * finds the topmost target above the changed content and hands it to the per-type ensurer for
 * articles, columns, paragraphs or containers.
 */
using System;
using System.Threading;

using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;

/// <summary>
/// Symlink target changes action dispatcher: fixes content of all symlinks on symlink changes.
/// </summary>
public sealed class EntitySymlinkUpToDateEnsurer
{
	#region Fields

	/// <summary>
	/// The project.
	/// </summary>
	private readonly WebProject _project;

	#endregion

	/// <summary>
	/// Constructs a <see cref="EntitySymlinkUpToDateEnsurer"/> instance.
	/// </summary>
	public EntitySymlinkUpToDateEnsurer(WebProject project)
	{
		this._project = project;
	}

	public void EnsurePossibleSymlinksUpToDate(StoreInformation storeInformation, ISymlinkableEntity symlinkableEntity, ThreadPoolUsage enqueueInThreadPool, bool isOrderPositionOrVisibilityOnly)
	{
		// A null entity is ignored; nothing is run or queued.
		if (symlinkableEntity != null)
		{
			bool affectsSymlinking = symlinkableEntity.IsTarget || symlinkableEntity.IsImplicitTarget()
				|| symlinkableEntity.IsSymlink || symlinkableEntity.IsImplicitSymlink();

			// Only check update symlinks with certain elements (no need to do so on page, article, layouts)
			if (affectsSymlinking == true)
			{
				// Code already on a background thread runs synchronously instead of queuing more
				// work. Only a foreground caller that did not ask for CallDirectly returns before
				// the update finishes.
				if (enqueueInThreadPool == ThreadPoolUsage.CallDirectly || Thread.CurrentThread.IsBackground == true)
				{
					check();
				}
				else
				{
					// Push into thread pool to support "quick" page saving!
					ThreadPoolManager tpm = ThreadPoolManager.Instance;
					tpm.QueueWorkItem(
						$"[{nameof(EntitySymlinkUpToDateEnsurer)}.{nameof(EnsurePossibleSymlinksUpToDate)}] " +
						$"Ensuring for symlinkable entity „{symlinkableEntity.ElementType}“, „{symlinkableEntity.ID}“",
						(paras) =>
							{
								check();
							}
					);
				}
			}
		}

		// check captures the method's parameters, so in the queued case it reads them when the
		// work item runs, not when it was queued; the store clone is also taken at that later
		// time.
		void check()
		{
			StoreInformation newSi = storeInformation.Clone().ConfigureForMassSymlinkOperations(isOrderPositionOrVisibilityOnly);

			// For a target, or content inside a target, GetRootSymlinkTarget walks up to the first
			// entity, itself or an ancestor, that is a target with no target above it; an edited
			// paragraph inside a target container yields the container. For a symlink, the same
			// walk starts from its Target.
			ISymlinkableEntity rootTargetEntity = symlinkableEntity.IsTarget || symlinkableEntity.IsImplicitTarget()
				? symlinkableEntity.GetRootSymlinkTarget()
				: symlinkableEntity.Target.GetRootSymlinkTarget();

			switch (rootTargetEntity.ElementType)
			{
				case SymlinkElementType.Article:
					ArticleSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget((WebArticle)rootTargetEntity, newSi);
					break;

				case SymlinkElementType.Column:
					ParagraphColumnSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget((WebParagraphColumn)rootTargetEntity, newSi, true);
					break;

				case SymlinkElementType.Paragraph:
					ParagraphSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget((WebParagraph)rootTargetEntity, newSi, true);
					break;

				case SymlinkElementType.Container:
					ContainerSymlinkUpToDateEnsurer.EnsureSymlinksContentsUpToDateWithSymlinkTarget((WebContainer)rootTargetEntity, newSi, true);
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
