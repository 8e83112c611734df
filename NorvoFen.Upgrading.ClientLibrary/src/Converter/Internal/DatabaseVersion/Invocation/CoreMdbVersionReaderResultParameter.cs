/*
 * Carries the database version number and program version that the out-of-process MDB reader
 * returned.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Invocation;

internal sealed class CoreMdbVersionReaderResultParameter
{
    public int DatabaseVersion { get; set; }
    public string ProgramVersion { get; set; }
}
