/*
 * Finds the branches under the host's BranchesFolder. Only the immediate subdirectories are
 * checked. Each one that contains branch.xml and is not hidden is loaded into a BranchInformation,
 * and the results are sorted by Name in ascending order.
 */
using System;
using System.IO;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Branches
{
    public class BranchManager
    {
        private readonly IRuntimeBusinessLogicHost _host;

        public BranchManager(IRuntimeBusinessLogicHost host)
        {
            _host = host;
        }

        public BranchInformationCollection GetAllBranches()
        {
            BranchInformationCollection col = new BranchInformationCollection();
            foreach (DirectoryInfo di in _host.BranchesFolder.GetDirectories())
            {
                if (isValidBranchFolder(di))
                {
                    BranchInformation bi = new BranchInformation();
                    bi.LoadFromFolder(di.FullName);
                    col.Add(bi);
                }
            }

            // Name uses string.CompareTo, which orders strings in a culture-sensitive way.
            col.Sort(delegate(BranchInformation x, BranchInformation y) { return x.Name.CompareTo(y.Name); });

            return col;
        }

        /// <summary>
        /// Both tests must pass. The folder must hold the configuration file, and its Hidden
        /// attribute must be clear.
        /// </summary>
        private static bool isValidBranchFolder(FileSystemInfo folderPath)
        {
            return File.Exists(PathHelper.Combine(folderPath.FullName, BranchInformation.ConfigurationFileName))
                && ((folderPath.Attributes & FileAttributes.Hidden) == 0)
                ;
        }
    }
}
