namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations {
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

    /// <summary>
    /// Read-only description of one file job: its project, original ID, display name, two absolute
    /// paths, a PDF conversion flag and the versioning version.
    /// </summary>
    public interface IRenderFileJobSource {
        WebProject WebProject { get; }
        int OriginalID { get; }
        string UserReadableName { get; }
        string AbsolutePath1 { get; }
        string AbsolutePath2 { get; }
        bool ConvertToPdf { get; }
        VersioningVersion VersioningVersion { get; }
    }
}
