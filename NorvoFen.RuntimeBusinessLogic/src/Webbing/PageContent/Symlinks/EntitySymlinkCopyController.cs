/*
 * Dispatches mass copy and mass removal of symlinked content across pages to the per-type copy
 * controller that matches the entity's element type. Both public methods first derive a store
 * configuration for mass symlink operations, with dependency checking, font usage checking and
 * project color collecting turned off and isOrderPositionOrVisibilityOnly set to false. They then
 * build a fresh per-type controller bound to the stored project and return what that controller
 * reports. The incoming StoreInformation is cloned before configuration, because
 * ConfigureForMassSymlinkOperations writes its switches onto the instance it receives.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;

/// <summary>
/// <see cref="ISymlinkableEntity"/> copy actions.
/// </summary>
public sealed class EntitySymlinkCopyController
{
	/// <summary>
	/// Project handed to every per-type copy controller that this instance creates; it is set once,
	/// in the constructor.
	/// </summary>
	private WebProject _project;

	/// <summary>
	/// Constructs a <see cref="EntitySymlinkCopyController"/> instance.
	/// </summary>
	public EntitySymlinkCopyController(WebProject project)
	{
		this._project = project;
	}

	/// <summary>
	/// Mass copies the given symlinkable entity to the given pages.
	/// </summary>
	public EntitySymlinkMassCopyToPagesResult MassCopyToPages(
		StoreInformation storeInformation,
		ISymlinkableEntity entityAsSymlinkTarget,
		int[] pageIDsToCopyTo,
		bool atTop)
	{
		// Security and performance optimization
		StoreInformation newSi = storeInformation.Clone().ConfigureForMassSymlinkOperations(false);

		EntitySymlinkMassCopyToPagesResult result;

		// The case is chosen from the entity's own ElementType, and the cast in each case relies
		// on that value matching the concrete class: an entity that reports Article must be a
		// WebArticle, or the cast throws InvalidCastException.
		switch (entityAsSymlinkTarget.ElementType)
		{
			case SymlinkElementType.Article:
				{
					var controller = new SymlinkArticleCopyController(this._project);
					result = controller.MassCopyToPages((WebArticle)entityAsSymlinkTarget, pageIDsToCopyTo, newSi, atTop);
					break;
				}

			case SymlinkElementType.Column:
				{
					var controller = new SymlinkParagraphColumnCopyController(this._project);
					result = controller.MassCopyToPages((WebParagraphColumn)entityAsSymlinkTarget, pageIDsToCopyTo, newSi, atTop);
					break;
				}

			case SymlinkElementType.Paragraph:
				{
					var controller = new SymlinkParagraphCopyController(this._project);
					result = controller.MassCopyToPages((WebParagraph)entityAsSymlinkTarget, pageIDsToCopyTo, newSi, atTop);
					break;
				}

			case SymlinkElementType.Container:
				{
					var controller = new SymlinkContainerCopyController(this._project);
					result = controller.MassCopyToPages((WebContainer)entityAsSymlinkTarget, pageIDsToCopyTo, newSi, atTop);
					break;
				}

			default:
				// Element types other than the four handled ones throw instead of yielding an
				// empty result.
				throw new ArgumentOutOfRangeException();
		}

		return result;
	}

	/// <summary>
	/// Mass removes all content that is symlinked by the given entity from the given pages.
	/// </summary>
	public int MassRemoveFromPages(
		StoreInformation storeInformation,
		int entityIDAsSymlinkTarget,
		SymlinkElementType elementType,
		int[] pageIDsToRemoveFrom)
	{
		// Security and performance optimization
		StoreInformation newSi = storeInformation.Clone().ConfigureForMassSymlinkOperations(false);

		int result;

		// Unlike MassCopyToPages, this needs only an ID and an explicit element type, so no entity
		// instance has to be loaded; the returned int comes straight from the per-type controller.
		switch (elementType)
		{
			case SymlinkElementType.Article:
				{
					var controller = new SymlinkArticleCopyController(this._project);
					result = controller.MassRemoveFromPages(entityIDAsSymlinkTarget, pageIDsToRemoveFrom, newSi);
					break;
				}

			case SymlinkElementType.Column:
				{
					var controller = new SymlinkParagraphColumnCopyController(this._project);
					result = controller.MassRemoveFromPages(entityIDAsSymlinkTarget, pageIDsToRemoveFrom, newSi);
					break;
				}

			case SymlinkElementType.Paragraph:
				{
					var controller = new SymlinkParagraphCopyController(this._project);
					result = controller.MassRemoveFromPages(entityIDAsSymlinkTarget, pageIDsToRemoveFrom, newSi);
					break;
				}

			case SymlinkElementType.Container:
				{
					var controller = new SymlinkContainerCopyController(this._project);
					result = controller.MassRemoveFromPages(entityIDAsSymlinkTarget, pageIDsToRemoveFrom, newSi);
					break;
				}

			default:
				// Same fallback as in MassCopyToPages: unknown element types throw.
				throw new ArgumentOutOfRangeException();
		}

		return result;
	}
}
