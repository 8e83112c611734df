/*
 * Interface with one method taking the template folder to convert.
 */
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Core
{
    public interface IExternalFunctionsProvider
    {
        void ConvertTemplateMdb2Xml(ZlpDirectoryInfo templateFolderPath);
    }
}
