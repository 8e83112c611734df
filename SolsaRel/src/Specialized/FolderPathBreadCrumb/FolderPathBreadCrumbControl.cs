/*
 * A breadcrumb path editor for browsing folders. Outside the designer it uses edit mode and hooks
 * three events: new nodes load their children on demand, any typed path is accepted by creating
 * nodes, and children are filled when a node is queried. The Start node gets Desktop, Windows and
 * Program Files. A node captioned Computer gets the fixed drives, and any other existing directory
 * gets at most 80 subfolders. Once loaded, a visible combo button makes the path start at the
 * Desktop and adds fixed-drive roots to the history.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using SolsaRel.Skinning.CustomBreadCrumbEdit;
using Ralvenor.VoyagerLibrary.Tools;
using Environment = System.Environment;

#endregion

namespace SolsaRel.Specialized.FolderPathBreadCrumb {
    public class FolderPathBreadCrumbControl : MyBreadCrumbEdit {
        /// <summary>
        /// Cap on the subfolders listed under one node; any beyond it are dropped.
        /// </summary>
        private const int MaxEntitiesCount = 80;

        public FolderPathBreadCrumbControl() {
            if(!DesignModeHelper.IsDesignMode) {
                Properties.BreadCrumbMode = BreadCrumbMode.Edit;
                Properties.NewNodeAdding += breadCrumbEdit1_Properties_NewNodeAdding;
                Properties.ValidatePath += breadCrumbEdit1_Properties_ValidatePath;
                Properties.QueryChildNodes += breadCrumbEdit1_Properties_QueryChildNodes;
            }
        }

        /// <summary>
        /// Its caption Start is what QueryChildNodes matches, ignoring case, to add the shortcut
        /// children.
        /// </summary>
        protected override BreadCrumbNode CreateDefaultRootNode() {
            return new BreadCrumbNode("Start", "Start");
        }

        protected override void OnLoaded() {
            base.OnLoaded();

            // The path and history are set only when a combo drop-down button exists and is
            // visible.
            var comboboxDropDownListButton =
                Properties.Buttons.Cast<EditorButton>().FirstOrDefault(b => b.Kind == ButtonPredefines.Combo);
            if(null != comboboxDropDownListButton && comboboxDropDownListButton.Visible) {
                fillComboBoxDropDownList();
            }
        }

        private void fillComboBoxDropDownList() {
            // Put Desktop on first position because it will be displayed on BreadcrumbControl load:
            Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            foreach(var driveInfo in getFixedDrives()) {
                Properties.History.Add(new BreadCrumbHistoryItem(driveInfo.RootDirectory.ToString()));
            }
        }

        private static void breadCrumbEdit1_Properties_NewNodeAdding(object sender, BreadCrumbNewNodeAddingEventArgs e) {
            e.Node.PopulateOnDemand = true;
        }

        private static void breadCrumbEdit1_Properties_ValidatePath(object sender, BreadCrumbValidatePathEventArgs e) {
            e.ValidationResult = BreadCrumbValidatePathResult.CreateNodes;
        }

        private void breadCrumbEdit1_Properties_QueryChildNodes(object sender, BreadCrumbQueryChildNodesEventArgs e) {
            // Special nodes are recognised by caption alone, with case ignored.
            if(e.Node.Caption.EqualsNoCase("Start")) {
                initBreadCrumbRootNode(e.Node);
                return;
            }
            if(e.Node.Caption.EqualsNoCase("Computer")) {
                initBreadCrumbComputerNode(e.Node);
                return;
            }
            // A path that does not exist as a directory, for example one since deleted, gets no
            // children.
            string path = e.Node.Path;
            if(!Directory.Exists(path)) {
                return;
            }
            var subNodes = GetSubFolders(path);
            foreach(var subNode in subNodes) {
                e.Node.ChildNodes.Add(createNode(subNode));
            }
        }

        private static void initBreadCrumbRootNode(BreadCrumbNode node) {
            node.ChildNodes.Add(new BreadCrumbNode("Desktop", Environment.GetFolderPath(Environment.SpecialFolder.Desktop)));
            node.ChildNodes.Add(new BreadCrumbNode("Windows", Environment.GetFolderPath(Environment.SpecialFolder.Windows)));
            node.ChildNodes.Add(new BreadCrumbNode("Programme", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)));
        }

        private static void initBreadCrumbComputerNode(BreadCrumbNode node) {
            foreach(var driveInfo in getFixedDrives()) {
                node.ChildNodes.Add(new BreadCrumbNode(driveInfo.Name, driveInfo.RootDirectory));
            }
        }

        /// <summary>
        /// Caption and value are both the last path segment, so C:\Users\Docs gives Docs.
        /// </summary>
        private static BreadCrumbNode createNode(string path) {
            string name = new DirectoryInfo(path).Name;
            return new BreadCrumbNode(name, name, true);
        }

        private static IEnumerable<DriveInfo> getFixedDrives() {
            // Removable, network and optical drives are left out.
            return DriveInfo.GetDrives().Where(driveInfo => driveInfo.DriveType == DriveType.Fixed);
        }

        /// <summary>
        /// With 120 subfolders only the first 80, in the order GetDirectories returns them, are
        /// kept; a failed listing gives an empty result.
        /// </summary>
        private static IEnumerable<string> GetSubFolders(string rootDir) {
            var files = getSubDirs(rootDir);
            if(null == files) return new string[0];
            if(files.Length <= MaxEntitiesCount) return files;
            var someArr = new string[MaxEntitiesCount];
            Array.Copy(files, someArr, someArr.Length);
            return someArr;
        }

        /// <summary>
        /// Any exception, such as denied access, is swallowed and null is returned.
        /// </summary>
        private static string[] getSubDirs(string dir) {
            string[] files = null;
            try {
                files = Directory.GetDirectories(dir, "*", SearchOption.TopDirectoryOnly);
            }
            catch {
            }
            return files;
        }
    }
}
