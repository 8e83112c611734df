namespace NorvoFen.RuntimeBase.Configuration;

/// <summary>Verhalten beim Start von Robot</summary>

public enum StartupBehaviour
{
    /// <summary>Standard</summary>
    Default,

    /// <summary>Letztes Projekt laden</summary>
    LoadLastProject,

    /// <summary>Assistenten zur Projekterstellung zeigen</summary>
    ShowCreateProjectForm,
}
