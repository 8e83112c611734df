/*
 * Four check points, before and after a store or a delete, with implicit values 0 to 3.
 */
using NorvoFen.RuntimeBase.Code.Localization;
using Resources=NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies
{
    public enum DependencyCheckMode
    {
        BeforeStore, AfterStore,
        BeforeDelete, AfterDelete
    }
}
