/*
 * Defines two result types for thread actions, each with an optional Tag payload and a Continue
 * flag that starts as true.
 */
#region using

using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Actions;

public class BackgroundThreadActionResult
{
    public object? Tag { get; set; }
    public bool Continue { get; set; } = true;
}

public class ForegroundThreadBeforeActionResult
{
    public object? Tag { get; set; }
    public bool Continue { get; set; } = true;
}
