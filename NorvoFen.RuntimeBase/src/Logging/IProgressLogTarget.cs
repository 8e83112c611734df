/*
 * Progress output target with two text setters, a stop-check call, and a user that may be null.
 */
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBase.Logging;

public interface IProgressLogTarget
{
    /// <summary>
    /// <para>Kann null sein.</para>
    /// </summary>
    IProgressLogTargetUser? User { get; set; }

    void CheckAsyncStopProcessing();

    void SetProgressText(string text);

    void SetCompleteProgressText(string text);
}
