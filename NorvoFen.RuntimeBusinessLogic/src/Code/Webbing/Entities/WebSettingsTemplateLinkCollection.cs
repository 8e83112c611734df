using System.Collections.Generic;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities
{
  /// <summary>
  /// Typed collection of <see cref="WebSettingsTemplateLink"/> objects.
  /// </summary>
  public class WebSettingsTemplateLinkCollection : DBObjectBaseCollection<WebSettingsTemplateLink>
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public WebSettingsTemplateLinkCollection()
    { }

    public WebSettingsTemplateLinkCollection(IEnumerable<WebSettingsTemplateLink> collection)
      : base(collection)
    {}

    /// <summary>
    /// Returns primary template link.
    /// </summary>
    public WebSettingsTemplateLink Primary
    {
      get
      {
        foreach (WebSettingsTemplateLink link in this)
        {
          // The first link flagged primary wins; if several are flagged, the later ones are never
          // returned.
          if (link.IsPrimary)
          {
            return link;
          }
        }

        // No primary link gives null, so callers must check before use.
        return null;
      }
    }
  }
}
