/*
 * Sort keys for articles: by name, number or price, with fixed numeric values.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers;

using Ralvenor.VoyagerLibrary.Common;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

public enum SortArticleType
{
    Name = 0,
    Number = 1,
    Price = 2,
}
