/*
 * Records why one page was marked dirty: a dependency reason type, the page's ID and name, a
 * free-text reason and the time the record was made. Every value except that time can be set
 * through a property; Date has only a getter.
 */
using System;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies
{
    #region internal class PageDirtyReasonInfo
    internal class PageDirtyReasonInfo
    {
        private DependencyDirtyReasonType type;
        private int pageID;
        private string pageName;
        /// <summary>
        /// Taken from the local clock when the instance is created and read-only afterwards. Date
        /// therefore gives the creation time, not the time the other properties were set.
        /// </summary>
        private readonly DateTime date = System.DateTime.Now;
        private string reason;

        #region public DependencyDirtyReasonType Type
        public DependencyDirtyReasonType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
        #endregion


        #region public int PageID
        public int PageID
        {
            get { return this.pageID; }
            set { this.pageID = value; }
        }
        #endregion

        #region public string PageName
        public string PageName
        {
            get { return this.pageName; }
            set { this.pageName = value; }
        }
        #endregion

        #region public string Reason
        public string Reason
        {
            get { return this.reason; }
            set { this.reason = value; }
        }
        #endregion

        #region public DateTime Date
        public DateTime Date
        {
            get { return this.date; }
        }
        #endregion
    }
    #endregion
}
