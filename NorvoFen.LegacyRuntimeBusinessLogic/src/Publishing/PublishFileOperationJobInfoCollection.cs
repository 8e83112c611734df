/*
 * A set that drops duplicate publish jobs, where jobs count as equal when their base fields,
 * operation type and path match.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing {
    public class PublishFileOperationJobInfoCollection : HashSet<PublishFileOperationJobInfo> {

        public PublishFileOperationJobInfoCollection() {
        }

        public PublishFileOperationJobInfoCollection(IEnumerable<PublishFileOperationJobInfo> collection)
            : base(collection) {
        }
    }
}
