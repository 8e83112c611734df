/*
 * Lists the XML content files in the host's global branches folder as a sorted
 * ContentFileCollection. The folder comes from the host's folder storage manager on each call, so
 * results follow the current folder contents.
 */
using System;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    public class ContentController
    {

        private readonly IRuntimeBusinessLogicHost _host;


        public ContentController(
            IRuntimeBusinessLogicHost host       )
        {
            _host = host;
        }

        public ContentFileCollection GetAllContentFiles()
        {
            ZlpDirectoryInfo directoryInfo = _host.FolderStorageManager.GlobalBranchesFolder;

            ContentFileCollection list = new ContentFileCollection();

            // A missing folder is not an error; the caller gets an empty collection.
            if (directoryInfo.Exists)
            {
                foreach (ZlpFileInfo finfo in directoryInfo.GetFiles("*.xml"))
                {                    
                    list.Add(new ContentFile(finfo.FullName));                  
                }
            }

            // Ordering is whatever ContentFile.CompareTo defines; sorting an empty list is
            // harmless.
            list.Sort(
                (x, y) => x.CompareTo(y)
                );

            return list;
        }
    }
}
