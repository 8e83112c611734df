/*
 * Reports that a project can't be opened because another process holds its lock. The (processId,
 * projectName) constructor passes an empty message, so Message builds a German text. If no process
 * with that id runs on this computer, the text says the project is open on another computer;
 * otherwise it says it is open on this one.
 */
using System;
using System.Linq;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ProjectLocking;

/// <summary>
/// Eine Exception für das Projekt-Locking, für den Fall, dass ein Projekt
/// bereits von einem anderen Prozess geöffnet ist.
/// </summary>
[Serializable]
public class ProjectLockException : Exception
{
    private readonly int _processId;
    private readonly string _projectName;


    public ProjectLockException()
    {
    }

    public ProjectLockException(int processId, string projectName)
        : base(string.Empty)
    {
        _processId = processId;
        _projectName = projectName;
    }

    public ProjectLockException(string message, Exception inner)
        : base(message, inner)
    {
    }

    public override string Message
    {
        get
        {
            var msg = base.Message;
            if (string.IsNullOrEmpty(msg))
            {
                if (!processExists(_processId))
                    return "Das Projekt „" + _projectName +
                           "“ kann nicht geöffnet werden, weil es bereits auf einem anderen Computer geöffnet ist.";
                return "Das Projekt „" + _projectName +
                       "“ kann nicht geöffnet werden, weil es bereits auf diesem Computer geöffnet ist.";
            }

            return msg;
        }
    }

    private static bool processExists(int id)
    {
        // Ids of zero or less always count as not existing, so they lead to the "another computer"
        // text.
        return id > 0 && System.Diagnostics.Process.GetProcesses().Any(x => x.Id == id);
    }
}
