/*
 * Holds an imported layout logo: its size, file name, and content as inline bytes or an external
 * file path.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;

internal sealed class LayoutLogoModel
{
    public int Width { get; set; }

    public int Height { get; set; }

    public string FileName { get; set; }

    public byte[] Data { get; set; }

    public string DataExternalFilePath { get; set; }
}
