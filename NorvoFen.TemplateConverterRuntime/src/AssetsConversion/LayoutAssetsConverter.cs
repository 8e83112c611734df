/*
 * Mirrors an assets folder tree into an output folder, then rewrites CSS and LESS files there
 * through the shared syntax converter. Folders are created first and every file is copied with
 * overwrite. Only after copying does a second pass scan the output folder, so files already in the
 * output folder are converted too, not just the copied ones. If the source folder does not exist,
 * nothing is copied or converted and only the start and end messages are logged.
 */
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.AssetsConversion;

internal sealed class LayoutAssetsConverter
{
    public void Convert(string assetsSourceFolderPath, string assetsOutputFolderPath)
    {
        Log.Instance.Info("Beginne mit dem Konvertieren von Assets von '{0}' nach '{1}'.", assetsSourceFolderPath, assetsOutputFolderPath);

        if (Directory.Exists(assetsSourceFolderPath))
        {
            foreach (var source in Directory.GetDirectories(assetsSourceFolderPath, "*", SearchOption.AllDirectories))
            {
                // Creating every subfolder up front also reproduces empty folders, which the file
                // loop alone would never create.
                _ = Directory.CreateDirectory(source.Replace(assetsSourceFolderPath, assetsOutputFolderPath));
            }

            foreach (var source in Directory.GetFiles(assetsSourceFolderPath, "*", SearchOption.AllDirectories))
            {
                var destination = source.Replace(assetsSourceFolderPath, assetsOutputFolderPath);

                _ = Directory.CreateDirectory(Path.GetDirectoryName(destination)!);

                File.Copy(source, destination, true);
            }

            // The scan covers the output folder rather than the source, so the copies are
            // converted and the source files stay unchanged.
            foreach (var file in Directory.GetFiles(assetsOutputFolderPath, "*", SearchOption.AllDirectories))
            {
                // Normalizes the extension, so "Site.CSS" becomes "css"; a file without an
                // extension gives an empty string and matches no case.
                var extension = (Path.GetExtension(file) ?? string.Empty)
                    .Trim('.')
                    .ToLowerInvariant();

                switch (extension)
                {
                    case "css":
                    case "less":
                        convertSyntax(file, SyntaxConverterContext.Css);

                        break;
                }
            }
        }

        Log.Instance.Info("Fertig mit dem Konvertieren von Assets.");
    }

    private static void convertSyntax(string filePath, SyntaxConverterContext context)
    {
        Log.Instance.Info("Konvertiere Syntax in Asset-Datei '{0}'.", filePath);

        var original = File.ReadAllText(filePath);
        var converted = SyntaxConverter.Convert(original, context);

        // Writing only on change leaves files the converter does not alter untouched on disk.
        if (original != converted)
        {
            File.WriteAllText(filePath, converted);
        }
    }
}
