/*
 * Plain list of web assets with no members of its own.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets;

using System.Collections.Generic;
using Base;

public class WebAssetCollection : List<WebAsset>
{
}
