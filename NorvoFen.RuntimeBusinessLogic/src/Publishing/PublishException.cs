/*
 * Exception for publish failures that carries only a message.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

[Serializable]
public class PublishException : Exception
{
    public PublishException(string message) : base(message)
    {
    }
}
