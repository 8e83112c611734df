/*
 * Position of a header image crop rectangle: near edge, center or far edge.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Header;

public enum HeaderCropRectAlignment
{
	Near, Center, Far
}
