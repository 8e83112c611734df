using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator
{
  /// <summary>
  /// This class is a base class for extensions that provide layouts and variants. This class also serves as a interface contract.
  /// <para>Instances of this class should never be instantiated elsewhere. 
  /// They should be only obtained through <see cref="WebProject.GetFinder()"/></para>.
  /// </summary>
  public abstract class LayoutAndVariantLocatorBase
  {
    /// <summary>
    /// Gets the rendering project of this system.
    /// </summary>
    [JsonIgnore]
    public abstract WebProject Project { get; set; }
    /// <summary>
    /// Searches for a layout folder.
    /// </summary>
    /// <param name="layoutFolderName">The name of the layout folder.</param>
    public abstract Layout? GetLayoutByFolderName( string layoutFolderName );
    /// <summary>
    /// Gets detailed analysis information of all search folders.
    /// </summary>
    /// <returns>An array of <see cref="OneSearchFolderInfo"/> instances. Possibly empty, but never null</returns>
    public abstract OneSearchFolderInfo[] GetLayoutSearchFolders();
    /// <summary>
    /// Searches for a layout and layout variant folder.
    /// </summary>
    /// <param name="layoutFolderName">The name of the layout folder. Optional and only required if variants in the same web project should be detected.</param>
    /// <param name="variantFolderName">The name of the layout variant folder.</param>
    public abstract LayoutVariant? GetVariantByFolderName( string layoutFolderName, string variantFolderName );
  }
}
