/*
 * Holds the version data read from an MDB file: the database version as an int and the program
 * version as unparsed text.
 */
namespace NorvoFen.Upgrading.MdbOutOfProcessVersionReader.Shared
{
    internal sealed class CoreMdbOutOfProcessVersionReaderResultParameter
    {
        public int DatabaseVersion { get; set; }

        public string ProgramVersion { get; set; }
    }
}
