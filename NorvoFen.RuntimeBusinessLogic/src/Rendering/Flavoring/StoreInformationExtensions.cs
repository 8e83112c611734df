/*
 * Sets MustCheckDependencies on the passed instance itself and returns that instance for chaining.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{
  public static class StoreInformationExtensions
  {
    public static StoreInformation SetMustCheckDependencies(this StoreInformation si, bool mustCheck)
    {
      si.MustCheckDependencies = mustCheck;
      return si;
    }
  }
}
