/*
 * Hash set of publish jobs, which merges duplicates using the jobs' Equals and GetHashCode
 * overrides.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

public sealed class PublishFileOperationJobInfoCollection : HashSet<PublishFileOperationJobInfo>
{
    public PublishFileOperationJobInfoCollection()
    {
    }

    public PublishFileOperationJobInfoCollection(IEnumerable<PublishFileOperationJobInfo> collection) : base(collection)
    {
    }
}
