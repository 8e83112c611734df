namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core;

/// <summary>
/// Allows collecting statistical or telemetry data without being coupled to a specific implementation.
/// </summary>
public interface IRenderingTelemetrySource
{
    /// <summary>
    /// Exposes only the statistics object, so consumers never see the dispatcher itself.
    /// </summary>
    RenderingDispatcherStatistics RenderingStatistics { get; }
}
