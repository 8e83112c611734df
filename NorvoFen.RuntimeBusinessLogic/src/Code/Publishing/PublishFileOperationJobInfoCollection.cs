/*
 * Gives a named collection type for PublishFileOperationJobInfo items by deriving from
 * Set<PublishFileOperationJobInfo> and adding only constructors that forward their arguments to
 * the base class.
 */
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Common.Collections;

namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
    /// <summary>
    /// Collection of publish file job information objects.
    /// </summary>
    public class PublishFileOperationJobInfoCollection : Set<PublishFileOperationJobInfo>
    {
        public PublishFileOperationJobInfoCollection()
        { }
        /// <summary>
        /// Hands the given items straight to the base Set constructor, with no checks here.
        /// </summary>
        public PublishFileOperationJobInfoCollection(IEnumerable<PublishFileOperationJobInfo> collection)
            : base(collection)
        { }
        public PublishFileOperationJobInfoCollection(int capacity)
            : base(capacity)
        { }
    }
}
