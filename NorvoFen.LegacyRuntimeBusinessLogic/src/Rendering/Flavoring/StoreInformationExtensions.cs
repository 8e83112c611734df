/*
 * Fluent setters that change a StoreInformation in place and return the same instance, so calls
 * can be chained.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring {
    public static class StoreInformationExtensions {

        public static StoreInformation SetIsEntryPoint(this StoreInformation si, bool isEntryPoint) {
            si.IsEntryPoint = isEntryPoint;
            return si;
        }

        public static StoreInformation SetMustCheckDependencies(this StoreInformation si, bool mustCheck) {
            si.MustCheckDependencies = mustCheck;
            return si;
        }

    }
}
