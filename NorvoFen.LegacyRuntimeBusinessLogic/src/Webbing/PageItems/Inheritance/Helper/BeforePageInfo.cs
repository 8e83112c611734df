/*
 * Serializable record of a page's ID, parent page, project folder, active flag and the page it was
 * cloned from.
 */
using System;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    [Serializable]
    internal sealed class BeforePageInfo
    {
        #region Public Properties (5) 

        public int PageID { get; set; }

        public int ParentPageID { get; set; }

        public int ProjectFolderID { get; set; }

        public bool IsActive { get; set; }

        public int ClonedFromPageID { get; set; }

        #endregion Public Properties 
    }
}
