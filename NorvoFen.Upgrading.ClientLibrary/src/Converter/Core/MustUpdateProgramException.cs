/*
 * Exception that CheckNeedConvert throws when a project's database version is newer than this
 * library supports.
 */
namespace NorvoFen.Upgrading.ClientLibrary.Converter.Core;

public class MustUpdateProgramException : Exception
{
    public MustUpdateProgramException(string message) : base(message)
    {
    }

    public MustUpdateProgramException(string message, Exception inner) : base(message, inner)
    {
    }

    public MustUpdateProgramException()
    {
    }
}
