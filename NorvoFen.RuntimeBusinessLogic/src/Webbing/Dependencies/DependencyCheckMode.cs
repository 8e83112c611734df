/*
 * When a dependency check runs: before or after storing or deleting.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
    public enum DependencyCheckMode
    {
        BeforeStore = 0,
        AfterStore = 1,
        BeforeDelete = 2,
        AfterDelete = 3,
    }
}
