/*
 * Holds the six background settings as strings; the controller stores each under a "<field>-" key
 * and the extensions render them into CSS.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImage
{
    public sealed class CssBackgroundImageSelectModel
    {
        public string ImageObjectID { get; set; }
        public string Color { get; set; }

        public string Size { get; set; }
        public string Position { get; set; }
        public string Attachment { get; set; }
        public string Repeat { get; set; }
    }
}
