/*
 * Totals the Size of file item models, either of one sequence or of a sequence of sequences
 * flattened first; a null outer sequence yields 0 instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Helper
{
    public static class ServerBackendFileItemModelExtensions
    {
        public static long GetSize(this IEnumerable<ServerBackendFileItemModel> items)
        {
            return items?.Sum(item => item.Size) ?? 0;
        }

        public static long GetSize(this IEnumerable<IEnumerable<ServerBackendFileItemModel>> items)
        {
            return items?.SelectMany(item => item).Sum(item => item.Size) ?? 0;
        }
    }
}
