/*
 * Shapes for listing stock image categories: the request has no members, and the response lists
 * each category's ID, name and image count.
 */
using System.Collections.Generic;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class StockImagesCategoriesRequestApiModel
{
}

public sealed class StockImagesCategoriesResponseApiModel
{
  public List<StockImagesCategory> Categories { get; set; }
}

public sealed class StockImagesCategory
{
  public int ID { get; set; }
  public string Name { get; set; }
  public int ImageCount { get; set; }
}
