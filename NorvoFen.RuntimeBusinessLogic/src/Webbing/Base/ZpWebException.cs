/*
 * Exception for web-layer errors, marked serializable and offering the three usual constructors.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Base;

[Serializable]
public class ZpWebException : Exception
{
    public ZpWebException()
    {
    }

    public ZpWebException(string message) : base(message)
    {
    }

    public ZpWebException(string message, Exception inner) : base(message, inner)
    {
    }
}
