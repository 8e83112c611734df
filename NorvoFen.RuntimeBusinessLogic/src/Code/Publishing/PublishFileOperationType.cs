namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing  {
    using NorvoFen.RuntimeBase.Code.Sys;

    /// <summary>
    /// Operation kinds, each tagged with an image key and a colour. Unknown is 0, with both
    /// attributes null, so a default value carries no image or colour.
    /// </summary>
    public enum PublishFileOperationType {
        [ImageKey((string)null), Color((string)null)]       Unknown     = 0,
        [ImageKey("green"), Color("#008000")] Copy = 1,
        [ImageKey("red"), Color("#800000")]    Delete = 2,
        [ImageKey("blue"), Color("#000080")]    FtpCommand = 3
    }
}
