/*
 * Turns render jobs into publish jobs, one for one. Each render operation is mapped to a publish
 * operation, and one of the render job's two paths is chosen as the publish path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;

namespace NorvoFen.RuntimeBusinessLogic.Publishing;

public static class PublishFileOperationJobInfoExtensions
{
    /// <summary>
    /// Returns an empty list for null input. The list is filled right away, so an unmapped
    /// operation throws here rather than during later enumeration.
    /// </summary>
    public static IEnumerable<PublishFileOperationJobInfo> CreatePublishJobs(
        this IEnumerable<RenderFileOperationJobInfo> renderJobs)
    {
        List<PublishFileOperationJobInfo> list = [];
        if (renderJobs != null)
        {
            list.AddRange(renderJobs.Select(createPublishJob));
        }

        return list;
    }

    /// <summary>
    /// Copy and Bundle both become Copy on AbsolutePath2, while Delete and DeleteFolder keep their
    /// type and use AbsolutePath1. Every case sets AllowDuplicatesInDB to false.
    /// </summary>
    private static PublishFileOperationJobInfo createPublishJob(RenderFileOperationJobInfo renderJob)
    {
        PublishFileOperationJobInfo publishFileOperationJobInfo = new(renderJob);
        switch (renderJob.OperationType)
        {
            case RenderFileOperationType.Copy:
                publishFileOperationJobInfo.AbsolutePath = renderJob.AbsolutePath2;
                publishFileOperationJobInfo.OperationType = PublishFileOperationType.Copy;
                publishFileOperationJobInfo.AllowDuplicatesInDB = false;
                break;
            case RenderFileOperationType.Delete:
                publishFileOperationJobInfo.AbsolutePath = renderJob.AbsolutePath1;
                publishFileOperationJobInfo.OperationType = PublishFileOperationType.Delete;
                publishFileOperationJobInfo.AllowDuplicatesInDB = false;
                break;
            case RenderFileOperationType.Bundle:
                publishFileOperationJobInfo.AbsolutePath = renderJob.AbsolutePath2;
                publishFileOperationJobInfo.OperationType = PublishFileOperationType.Copy;
                publishFileOperationJobInfo.AllowDuplicatesInDB = false;
                break;
            case RenderFileOperationType.DeleteFolder:
                publishFileOperationJobInfo.AbsolutePath = renderJob.AbsolutePath1;
                publishFileOperationJobInfo.OperationType = PublishFileOperationType.DeleteFolder;
                publishFileOperationJobInfo.AllowDuplicatesInDB = false;
                break;
            // Any other render operation throws, which stops the whole conversion.
            default:
                throw new ArgumentOutOfRangeException();
        }
        return publishFileOperationJobInfo;
    }
}
