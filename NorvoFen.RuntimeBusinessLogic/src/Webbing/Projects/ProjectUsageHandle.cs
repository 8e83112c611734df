/*
 * Tries, without waiting, to own a named mutex built from a project folder path; HasHandle reports
 * success, and Dispose releases ownership only when it was held.
 */
using System;
using System.Threading;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

public sealed class ProjectUsageHandle: IDisposable
{
    private readonly Mutex? mutex;

    public ProjectUsageHandle(string projectFolderPath)
    {
        try
        {
            this.mutex = new Mutex(false, ProjectUsageHelper.BuildMutexName(projectFolderPath), out bool _);

            try
            {
                // A zero timeout returns false at once if another thread or process owns the
                // mutex.
                HasHandle = this.mutex.WaitOne(0);
            }
            catch (AbandonedMutexException)
            {
                // The wait still grants ownership of an abandoned mutex, so it counts as held.
                HasHandle = true;
            }
        }
        catch (UnauthorizedAccessException)
        {
            // With no mutex, Dispose has nothing to release or dispose.
            this.mutex = null;
            HasHandle = false;
        }
    }

    public bool HasHandle { get; }

    public void Dispose()
    {
        if (this.mutex != null)
        {
            if (HasHandle)
            {
                try
                {
                    this.mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                }
            }

            this.mutex.Dispose();
        }
    }
}
