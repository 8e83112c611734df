/*
 * Describes one stock photo and the paged request and response for listing the photos of a
 * category. StockImagesPhoto is also used by the search response, so a member added here appears
 * in both result lists. The request picks a category by its ID along with Page and PerPage, and
 * the response returns the photos with TotalPages and Total.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class StockImagesPhoto
{
  public int ID { get; set; }
  public int CategoryID { get; set; }
  public string FileName { get; set; }
  public string Name { get; set; }
  public string Origin { get; set; }
  public string Description { get; set; }
  public int RequiredLicense { get; set; }
  public long FileSize { get; set; }
  public int FullWidthPixel { get; set; }
  public int FullHeightPixel { get; set; }
  public DateTime DateImported { get; set; }
  public string Hash { get; set; }
  public string ImageThumbnailUrl { get; set; }
  public string ImageDownloadUrl { get; set; }
}

public sealed class StockImagesPhotosRequestApiModel
{
  public int CategoryId { get; set; }
  public int Page { get; set; }
  public int PerPage { get; set; }
}

public sealed class StockImagesPhotosResponseApiModel
{
  public List<StockImagesPhoto> Photos { get; set; }
  public int TotalPages { get; set; }
  public int Total { get; set; }
}
