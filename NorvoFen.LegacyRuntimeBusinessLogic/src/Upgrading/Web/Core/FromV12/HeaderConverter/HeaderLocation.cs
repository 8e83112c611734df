/*
 * Where header content sits: in an article, in an attribute, or in the layout.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter;

internal enum HeaderLocation
{
	Article = 0,
	Attribute = 1,
	Layout = 2
}
