/*
 * Locates layouts and layout variants by first trying an optional base folder of project-scoped
 * layouts, then fixed fallback references, then the inherited default lookup.
 * GetLayoutSearchFolders puts that base folder ahead of the inherited search folders. The two
 * lookup methods build a Layout or LayoutVariant straight from a subfolder of the base folder when
 * that subfolder exists on disk. All three overrides read the same three values set by the
 * constructor.
 */
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;

public class AlternativeLocationLayoutAndVariantLocator : DefaultLayoutAndVariantLocator
{
	private DirectoryInfo baseLayoutFolder;
	private Ref<Layout> alternativeLayout;
	private Ref<LayoutVariant> alternativeVariant;

	public AlternativeLocationLayoutAndVariantLocator(DirectoryInfo baseLayoutFolder, WebProject project, Ref<Layout> alternativeLayout, Ref<LayoutVariant> alternativeVariant)
		: base(project)
	{
		this.baseLayoutFolder = baseLayoutFolder;
		this.alternativeLayout = alternativeLayout;
		this.alternativeVariant = alternativeVariant;
	}

	public override OneSearchFolderInfo[] GetLayoutSearchFolders()
	{
		// Null entries from the inherited list are dropped, and ToList gives a mutable list so the
		// base folder can be inserted.
		var layoutSearchFolders = base
			.GetLayoutSearchFolders()
			.Where(l => l != null)
			.Select(l => l)
			.ToList();

		if (this.baseLayoutFolder != null)
		{
			// Index 0 makes the base folder, with Project scope, searched before every inherited
			// folder.
			layoutSearchFolders.Insert(0,
				new OneSearchFolderInfo
				{
					Scope = FolderScope.Project,
				}
					.AddFolders(this.baseLayoutFolder));
		}

		return layoutSearchFolders.ToArray();
	}

	public override Layout GetLayoutByFolderName(string layoutFolderName)
	{
		if (this.baseLayoutFolder != null && this.baseLayoutFolder.Exists)
		{
			var folder = this.baseLayoutFolder.CombineDirectory(layoutFolderName);
			// A folder that IsVariantsOnlyLayoutFolder reports as variants-only is not returned as
			// a layout, so the lookup falls through.
			if (folder != null && folder.Exists && !IsVariantsOnlyLayoutFolder(folder))
			{
				return
					new Layout(folder)
					{
						Scope = FolderScope.Project,
					};
			}
		}
		// The alternative layout is returned whatever folder name was asked for; the base lookup
		// runs only when the Ref or its Value is null.
		return this.alternativeLayout?.Value ?? base.GetLayoutByFolderName(layoutFolderName);
	}

	public override LayoutVariant GetVariantByFolderName(string layoutFolderName, string variantFolderName)
	{
		if (this.baseLayoutFolder != null && this.baseLayoutFolder.Exists)
		{
			// For example, layout "blue" and variant "dark" give
			// baseLayoutFolder\blue\variants\dark.
			var folder = this.baseLayoutFolder.CombineDirectory(layoutFolderName, "variants", variantFolderName);
			if (folder != null && folder.Exists)
			{
				return new LayoutVariant(folder)
				{
					Scope = FolderScope.Project,
				};
			}
		}
		return this.alternativeVariant?.Value ?? base.GetVariantByFolderName(layoutFolderName, variantFolderName);
	}
}
