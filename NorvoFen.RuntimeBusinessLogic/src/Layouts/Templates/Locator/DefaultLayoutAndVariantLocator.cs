using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator
{
  /// <summary>
  /// This class is the default implementation of <see cref="LayoutAndVariantLocatorBase"/>.
  /// <para>This class should never be directly instantiated elsewhere. 
  /// It should be obtained through <see cref="WebProject.GetFinder()"/></para>
  /// </summary>
  public class DefaultLayoutAndVariantLocator : LayoutAndVariantLocatorBase
  {
    private WebProject bed;
    /// <summary>
    /// Constructs an instance of this class.
    /// </summary>
    /// <param name="project"></param>
    public DefaultLayoutAndVariantLocator( WebProject project )
      : base()
    {
      this.bed = project;
    }
    /// <summary>
    /// Gets the rendering project of this system.
    /// </summary>
    [JsonIgnore]
    public override WebProject Project { get => this.bed; set => this.bed = value; }
    /// <summary>
    /// Gets detailed analysis information of all search folders.
    /// </summary>
    /// <returns>An array of <see cref="OneSearchFolderInfo"/> instances. Possibly empty, but never null</returns>
    public override OneSearchFolderInfo[] GetLayoutSearchFolders()
    {
      // The search context is rebuilt on every call, so folders added or removed on disk are seen
      // without recreating the project.
      FolderScopeSearchContext scont = new FolderScopeSearchContext( this.bed?.Context?.GlobalFolderEnvironment, this.bed?.Context?.CachingEnvironment, this.bed?.Context?.PersistanceEnvironment, this.bed );
      var searcher = new FolderScopeSearchHelper(scont);
      var other = searcher.GetFolders( FolderKind.Layouts, FolderSortOrder.LocalFirst, Array.Empty<string>() );
      OneSearchFolderInfo[] toret = other.Folders;
      return toret;
    }
    /// <summary>
    /// Searches for a layout folder. The search will newly start each time it is needed. In this way, changes in the files system will be respected without 
    /// touching the cached <see cref="WebProject"/> instance.
    /// </summary>
    /// <param name="layoutFolderName">The name of the layout folder.</param>
    public override Layout? GetLayoutByFolderName( string layoutFolderName )
    {
      // An empty or null name returns null without touching the file system.
      if( string.IsNullOrEmpty( layoutFolderName ) ) return null;
      FolderScopeSearchContext scont = new FolderScopeSearchContext( this.bed?.Context?.GlobalFolderEnvironment, this.bed?.Context?.CachingEnvironment, this.bed?.Context?.PersistanceEnvironment, this.bed );
      OneSearchFolderInfo[] folders = new FolderScopeSearchHelper( scont ).GetFolders( FolderKind.Layouts, FolderSortOrder.LocalFirst, Array.Empty<string>() ).Folders;
      foreach( OneSearchFolderInfo other in folders )
      {
        // Each search folder is joined with the requested name. Folders that are missing or hold
        // only variants are dropped, so a variants-only folder with the same name never hides a
        // full layout in a later folder.
        List<DirectoryInfo>? ffi = other?.Folders?.Select( f => f.CombineDirectory( layoutFolderName ) ).Where( f => f != null && f.Exists && !IsVariantsOnlyLayoutFolder( f ) ).ToList();
        // Folders are sorted local first, so the first match wins. The returned scope is the scope
        // of the folder group where it was found, or Global when that scope is absent.
        if( ffi != null && ffi.Any() ) return new Layout( ffi.First( l => l != null ) ) { Scope = other?.Scope ?? FolderScope.Global };
      }
      return null;
    }
    protected static bool IsVariantsOnlyLayoutFolder( DirectoryInfo layoutFolderPath )
    {
      // Any of these markers means the folder is a real layout, even if it also has a "variants"
      // subfolder.
      bool isVariantsFolder =
        layoutFolderPath.CombineFile( "layout.json" ).Exists ||
        layoutFolderPath.CombineDirectory( "assets" ).Exists ||
        layoutFolderPath.CombineDirectory( "templates" ).Exists
      ;
      // The marker check must run first, because a full layout may also contain "variants".
      if( isVariantsFolder ) return false;
      // This is reached only when no layout marker exists, so the folder counts as variants-only
      // just when "variants" is its sole marker.
      isVariantsFolder = layoutFolderPath.CombineDirectory( "variants" ).Exists;
      return isVariantsFolder;
    }
    /// <summary>
    /// Searches for a layout and layout variant folder.
    /// </summary>
    /// <param name="layoutFolderName">The name of the layout folder. Optional and only required if variants in the same web project should be detected.</param>
    /// <param name="variantFolderName">The name of the layout variant folder.</param>
    public override LayoutVariant? GetVariantByFolderName( string layoutFolderName, string variantFolderName )
    {
      // Both names are required. If either is empty, the result is null even though the layout
      // name is documented as optional.
      if( string.IsNullOrEmpty( layoutFolderName ) || string.IsNullOrEmpty( variantFolderName ) ) return null;
      FolderScopeSearchContext scont = new FolderScopeSearchContext( this.bed?.Context?.GlobalFolderEnvironment, this.bed?.Context?.CachingEnvironment, this.bed?.Context?.PersistanceEnvironment, this.bed );
      // The layout is resolved first so the variant search can also include folders belonging to
      // that layout. If no layout is found, Layout stays null.
      scont.Layout ??= this.GetLayoutByFolderName( layoutFolderName );
      FolderScopeSearchHelper searcher = new FolderScopeSearchHelper( scont );
      var other = searcher.GetFolders( FolderKind.Variants, FolderSortOrder.LocalFirst, Array.Empty<string>() );
      foreach( OneSearchFolderInfo fki in other.Folders )
      {
        // Unlike layouts, no variants-only filter applies here. Any existing folder with the
        // variant name matches.
        List<DirectoryInfo>? ffi = fki?.Folders?.Select( f => f.CombineDirectory( variantFolderName ) ).Where( f => f != null && f.Exists ).ToList()!;
        if( ffi != null && ffi.Any() ) return new LayoutVariant( ffi.First( l => l != null ) ) { Scope = fki?.Scope ?? FolderScope.Global };
      }
      return null;
    }
  }
}
