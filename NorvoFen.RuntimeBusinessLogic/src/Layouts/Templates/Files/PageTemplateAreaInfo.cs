/*
 * Describes one named content area of a page template: its internal and display names, a
 * write-only sort position, a column limit, per-area styles kept out of JSON, an RSS switch and
 * the allowed article styles. Areas sort by position first, then by display name when both areas
 * have one, then by internal name.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.ParagraphsAndColumns;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files
{
  /// <summary>
  /// Defines a content area in a layout
  /// </summary>
  [DebuggerDisplay( "Name = {Name}, UI name = {UIName}" )]
  public sealed class PageTemplateAreaInfo : IComparable, IComparable<PageTemplateAreaInfo>
  {
    private int _orderPosition;
    public string Name { get; set; }
    public string UIName { get; set; }
    /// <summary>
    /// The position has no getter; only the comparison below reads it.
    /// </summary>
    public int OrderPosition { set => _orderPosition = value; }
    public int MaxColumns { get; set; }
    [JsonIgnore]
    public WebParagraphStyle? ParagraphStyle { get; set; }
    [JsonIgnore]
    public WebContainerStyle? ContainerStyle { get; set; }
    [JsonIgnore]
    public WebParagraphColumnStyle? ParagraphColumnStyle { get; set; }
    /// <summary>
    /// An empty or null UIName falls back to a prettified form of Name.
    /// </summary>
    public string UserReadableName => string.IsNullOrEmpty( this.UIName ) ? WebArticle.BeautifyAreaName( this.Name ) : this.UIName;
    public int CompareTo( object obj ) => ( (IComparable<PageTemplateAreaInfo>)this ).CompareTo( obj as PageTemplateAreaInfo );
    int IComparable<PageTemplateAreaInfo>.CompareTo( PageTemplateAreaInfo? other )
    {
      // The int? argument is boxed, so a null other compares as 1 and sorts before this area;
      // positions 2 and 5 give a negative result.
      int ret = this._orderPosition.CompareTo( other?._orderPosition );
      // Display names break a tie only when both areas have one; otherwise the ordinal Name
      // comparison decides.
      if( ret == 0 && !string.IsNullOrEmpty( this.UIName ) && !string.IsNullOrEmpty( other?.UIName ) )
      {
        ret = string.CompareOrdinal( this.UIName, other.UIName );
      }
      if( ret == 0 ) ret = string.CompareOrdinal( this.Name, other?.Name );
      return ret;
    }
    /// <summary>
    /// Whether or not the ability to fetch feeds from the articles contained in this area should be enabled.
    /// </summary>
    public bool AllowRssFeedFromArticles { get; set; } = true;
    public string[] ValidArticleStyles { get; internal set; } = Array.Empty<string>();
  }
}
