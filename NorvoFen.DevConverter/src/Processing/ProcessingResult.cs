/*
 * Empty result type that Processor.Process returns; it carries no data.
 */
namespace NorvoFen.DevConverter.Processing;

internal sealed class ProcessingResult
{
}
