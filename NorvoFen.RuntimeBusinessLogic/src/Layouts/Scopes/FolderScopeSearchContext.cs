/*
 * Holds the environments, and optionally the project, layout, variant and article, that a folder
 * scope search needs. The environments are fixed at construction and have private setters. The
 * three Set overloads change this same instance and return it, so calls can be chained. A caller
 * that needs a changed context without touching the shared one can call Clone first and then Set.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

using Newtonsoft.Json;
using Core;
using FolderStorages;
using Persistance;
using RuntimeBase.Caching;
using Shop.Infrastructure;
using Variants;
using Webbing.PageContent.Articles.Core;
using Webbing.Projects;

public sealed class FolderScopeSearchContext
{
	/// <summary>
	/// Private, so only code in this class, such as Clone's object initializer, can create an
	/// instance without environments.
	/// </summary>
	private FolderScopeSearchContext()
	{
	}

	/// <summary>
	/// Leaves WebProject unset, so ShopContext stays null until Set(WebProject) is called.
	/// </summary>
	public FolderScopeSearchContext(IGlobalFolderEnvironment globalFolderEnvironment, ICachingEnvironment cachingEnvironment, IPersistanceEnvironment persistanceEnvironment)
	{
		GlobalFolderEnvironment = globalFolderEnvironment;
		CachingEnvironment = cachingEnvironment;
		PersistanceEnvironment = persistanceEnvironment;
	}

	/// <summary>
	/// The project's own environments (its context's).
	/// </summary>
	public FolderScopeSearchContext(WebProject webProject)
		: this(webProject.Context.GlobalFolderEnvironment, webProject.Context.CachingEnvironment, webProject.Context.PersistanceEnvironment, webProject)
	{
	}

	/// <summary>
	/// Assigning WebProject here goes through its setter, so ShopContext is already built when
	/// construction ends.
	/// </summary>
	public FolderScopeSearchContext(IGlobalFolderEnvironment globalFolderEnvironment, ICachingEnvironment cachingEnvironment,
		IPersistanceEnvironment persistanceEnvironment, WebProject webProject)
	{
		GlobalFolderEnvironment = globalFolderEnvironment;
		CachingEnvironment = cachingEnvironment;
		PersistanceEnvironment = persistanceEnvironment;
		WebProject = webProject;
	}

	public FolderScopeSearchContext(IGlobalFolderEnvironment globalFolderEnvironment, ICachingEnvironment cachingEnvironment,
		IPersistanceEnvironment persistanceEnvironment, WebProject webProject, Layout layout, LayoutVariant variant)
	{
		GlobalFolderEnvironment = globalFolderEnvironment;
		CachingEnvironment = cachingEnvironment;
		PersistanceEnvironment = persistanceEnvironment;
		WebProject = webProject;
		Layout = layout;
		Variant = variant;
	}

	public IGlobalFolderEnvironment GlobalFolderEnvironment { get; private set; }

	public ICachingEnvironment CachingEnvironment { get; private set; }

	public IPersistanceEnvironment PersistanceEnvironment  { get; private set; }

	[JsonIgnore]
	public WebProject WebProject
	{
		get => _webProject;
		private set
		{
			_webProject = value;
			// Setting the project also rebuilds the shop context, and a null project clears it;
			// the Global widgets case reads this context.
			ShopContext = _webProject?.CreateShopContext();
		}
	}

	public ShopContext ShopContext { get; private set; }

	public Layout Layout { get; set; }

	/// <summary>
	/// Its setter is private, so a variant can only come from the six-argument constructor, Clone
	/// or Set(LayoutVariant).
	/// </summary>
	public LayoutVariant Variant { get; private set; }

	/// <summary>
	/// Defaults to true for every constructor, and Clone carries it over.
	/// </summary>
	public bool AllowCaching { get; set; } = true;

	public WebArticle Article { get; set; }

	/// <summary>
	/// The copy shares the same project, layout and variant objects; ShopContext is rebuilt through
	/// the WebProject setter rather than copied.
	/// </summary>
	public FolderScopeSearchContext Clone()
	{
		return new FolderScopeSearchContext
		{
			GlobalFolderEnvironment = GlobalFolderEnvironment,
			WebProject = WebProject,
			Layout = Layout,
			Variant = Variant,
			Article = Article,
			CachingEnvironment = CachingEnvironment,
			PersistanceEnvironment = PersistanceEnvironment,
			AllowCaching = AllowCaching
		};
	}

	/// <summary>
	/// Also replaces ShopContext through the WebProject setter; passing null clears both. For
	/// example, ctx.Clone().Set(project) leaves ctx unchanged.
	/// </summary>
	public FolderScopeSearchContext Set(WebProject project)
	{
		WebProject = project;
		return this;
	}

	public FolderScopeSearchContext Set(Layout layout)
	{
		Layout = layout;
		return this;
	}

	public FolderScopeSearchContext Set(LayoutVariant variant)
	{
		Variant = variant;
		return this;
	}

	private WebProject _webProject;
}
