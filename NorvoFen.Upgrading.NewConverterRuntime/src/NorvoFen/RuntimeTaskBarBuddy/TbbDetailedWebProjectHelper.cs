// Stand-in for the taskbar buddy's project list (that program is not here): the monitored project folders, one a line, in the product's application data folder.
using System;
using System.IO;
using System.Linq;

namespace NorvoFen.RuntimeTaskBarBuddy
{
    internal sealed class TbbDetailedWebProjectHelper
    {
        private readonly string _listFilePath;

        public TbbDetailedWebProjectHelper(string productName)
        {
            _listFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                productName, "TaskBarBuddy", "monitored-projects.txt");
        }

        public void EnsureProjectMonitoredOrUnmonitored(string projectBaseFolderPath, bool monitor)
        {
            var folders = File.Exists(_listFilePath) ? File.ReadAllLines(_listFilePath).ToList() : [];
            folders.RemoveAll(f => string.Equals(f, projectBaseFolderPath, StringComparison.OrdinalIgnoreCase));
            if (monitor) folders.Add(projectBaseFolderPath);

            Directory.CreateDirectory(Path.GetDirectoryName(_listFilePath)!);
            File.WriteAllLines(_listFilePath, folders);
        }
    }
}
