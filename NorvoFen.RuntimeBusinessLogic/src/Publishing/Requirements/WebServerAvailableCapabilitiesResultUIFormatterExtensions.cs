/*
 * Tells whether every UI result item and every detail in it succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

public static class WebServerAvailableCapabilitiesResultUIFormatterExtensions
{
    public static bool IsSuccessful(this IEnumerable<WebServerAvailableCapabilitiesResultUIFormatter.ResultItem>? items)
    {
        if (items != null)
        {
            // A null item list counts as success. An item whose DetailItems is null fails, and so
            // does a null detail. An item with an empty detail list passes.
            return items.All((WebServerAvailableCapabilitiesResultUIFormatter.ResultItem item) => item.DetailItems?.All((WebServerAvailableCapabilitiesResultUIFormatter.ResultDetailItem j) => j != null && j.Success) ?? false);
        }
        return true;
    }
}
