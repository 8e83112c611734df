using System;

namespace NorvoFen.RuntimeBase.App;

/// <summary>
/// The base exception for recognizable, impl.-source specific exceptions.
/// </summary>
[Serializable]
public class ZpRuntimeBaseException : Exception
{
    /// <summary>
    /// Initializes a new instance of the ZpRuntimeBaseException class.
    /// </summary>
    public ZpRuntimeBaseException()
        : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the ZpRuntimeBaseException class using the
    /// supplied message.
    /// </summary>
    /// <param name="message">
    /// A readable message used to indicate the source of the exception.
    /// </param>
    public ZpRuntimeBaseException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the ZpRuntimeBaseException class using the supplied
    /// message and inner exception instance.
    /// </summary>
    /// <param name="message">
    /// A readable message used to indicate the source of the exception.
    /// </param>
    /// <param name="inner">
    /// The initial exception that caused this exception.
    /// </param>
    public ZpRuntimeBaseException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
