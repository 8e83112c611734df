using System.Text;

namespace NorvoFen.RuntimeBase.Sys.ShellLink;

/// <summary>
/// A Windows shortcut (.lnk) file, read from its binary format (Shell Link header, then the
/// optional target ID list and the LinkInfo block that holds the target path), so it also works
/// where the shell's COM objects are missing.
/// </summary>
public class ShellShortcut
{
    private const int HasLinkTargetIdList = 0x1;
    private const int HasLinkInfo = 0x2;
    private const int VolumeIdAndLocalBasePath = 0x1;
    private const int CommonNetworkRelativeLinkAndPathSuffix = 0x2;

    public ShellShortcut(string linkPath)
    {
        var data = File.ReadAllBytes(linkPath);
        if (data.Length < 0x4C || BitConverter.ToInt32(data, 0) != 0x4C)
            throw new InvalidDataException($"„{linkPath}“ is no shortcut file.");

        var linkFlags = BitConverter.ToInt32(data, 0x14);
        var position = 0x4C;
        if ((linkFlags & HasLinkTargetIdList) != 0)
            position += 2 + BitConverter.ToUInt16(data, position);

        if ((linkFlags & HasLinkInfo) == 0)
            return;

        var linkInfo = position;
        var headerSize = BitConverter.ToInt32(data, linkInfo + 4);
        var infoFlags = BitConverter.ToInt32(data, linkInfo + 8);
        var unicode = headerSize >= 0x24;

        var suffix = unicode
            ? readUnicode(data, linkInfo + BitConverter.ToInt32(data, linkInfo + 0x20))
            : readAnsi(data, linkInfo + BitConverter.ToInt32(data, linkInfo + 0x18));

        if ((infoFlags & VolumeIdAndLocalBasePath) != 0)
        {
            var basePath = unicode
                ? readUnicode(data, linkInfo + BitConverter.ToInt32(data, linkInfo + 0x1C))
                : readAnsi(data, linkInfo + BitConverter.ToInt32(data, linkInfo + 0x10));
            Path = basePath + suffix;
        }
        else if ((infoFlags & CommonNetworkRelativeLinkAndPathSuffix) != 0)
        {
            var network = linkInfo + BitConverter.ToInt32(data, linkInfo + 0x14);
            var netName = readAnsi(data, network + BitConverter.ToInt32(data, network + 8));
            Path = string.IsNullOrEmpty(suffix) ? netName : netName.TrimEnd('\\') + "\\" + suffix;
        }
    }

    /// <summary>
    /// The target's full path; null when the shortcut holds none (e.g. a link to a shell item).
    /// </summary>
    public string? Path { get; }

    private static string readAnsi(byte[] data, int offset)
    {
        var end = Array.IndexOf(data, (byte)0, offset);
        return Encoding.Default.GetString(data, offset, (end < 0 ? data.Length : end) - offset);
    }

    private static string readUnicode(byte[] data, int offset)
    {
        var end = offset;
        while (end + 1 < data.Length && (data[end] != 0 || data[end + 1] != 0))
            end += 2;
        return Encoding.Unicode.GetString(data, offset, end - offset);
    }
}
