/*
 * Bundles the source and destination folders, owner window handle and log callback that
 * Processor.Process reads.
 */
namespace NorvoFen.DevConverter.Processing;
using System;

internal class ProcessingInput
{
	public IntPtr ParentWindowHandle { get; set; }

	public string SourceFolderPath { get; set; }

	public string DestinationFolderPath { get; set; }

	public LogLineDelegate LogLine { get; set; }
}
