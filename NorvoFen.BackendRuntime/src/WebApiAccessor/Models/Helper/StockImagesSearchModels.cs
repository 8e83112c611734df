/*
 * Paged text search over stock photos. The response has the same three members as the category
 * listing and reuses StockImagesPhoto.
 */
using System.Collections.Generic;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class StockImagesSearchRequestApiModel
{
  public string Query { get; set; }
  public int Page { get; set; }
  public int PerPage { get; set; }
}

public sealed class StockImagesSearchResponseApiModel
{
  public List<StockImagesPhoto> Photos { get; set; }
  public int TotalPages { get; set; }
  public int Total { get; set; }
}
