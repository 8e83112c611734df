/*
 * Event payload that wraps a sequence of PublishFileOperationJobInfo, holding the sequence exactly
 * as passed without enumerating it.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
using System;
using System.Collections.Generic;

public sealed class PublishJobsAddedEventArgs : EventArgs
{
    public PublishJobsAddedEventArgs(IEnumerable<PublishFileOperationJobInfo> infos)
    {
        this.Infos = infos;
    }

    public IEnumerable<PublishFileOperationJobInfo> Infos { get; }
}
}
