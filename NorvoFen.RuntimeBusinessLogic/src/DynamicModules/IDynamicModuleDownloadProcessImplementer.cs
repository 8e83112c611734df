/*
 * Checks and downloads a named dynamic module with a Cancelable and returns a string.
 */
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.DynamicModules;

public interface IDynamicModuleDownloadProcessImplementer
{
    string CheckAndDownloadModule(string moduleName, Cancelable cancelable);
}
