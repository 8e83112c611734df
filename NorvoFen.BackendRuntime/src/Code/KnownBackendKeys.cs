/*
 * Holds the constant key names for the categories JSON content and its version.
 */
namespace NorvoFen.BackendRuntime.Code
{
    public static class KnownBackendKeys
    {
        public const string KeyCategoriesJsonContent = "_categories.json-content";
        public const string KeyCategoriesJsonVersion = "_categories.json-version";
    }
}
