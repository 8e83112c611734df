/*
 * Carries the Open Graph title, description and image object ID, and whether the image is set on
 * the page itself.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.OpenGraph;

public sealed class OpenGraphValuesModel
{
    public string Title { get; set; }

    public string Description { get; set; }

    public string ImageOid { get; set; }

    public bool OwnsImage { get; set; }
}
