/*
 * Exception that refuses publishing and carries an optional JSON string alongside the user-facing
 * message.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
using System;

[Serializable]
public sealed class PublishForbiddenException : Exception
{

    public PublishForbiddenException(string message, string? additionalJson)
        : base(message)
    {
        this.AdditionalJson = additionalJson;
    }

    public string? AdditionalJson { get; }

}
}
