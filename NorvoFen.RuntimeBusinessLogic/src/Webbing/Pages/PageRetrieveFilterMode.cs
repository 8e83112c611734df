using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

/// <summary>
/// Which pages to retrieve in GetPages
/// </summary>
public enum PageRetrieveFilterMode
{
   /// <summary>
   /// Selects which pages GetPages returns.
   /// </summary>
   All,

   MenuInvisible,

   Inactive
}
