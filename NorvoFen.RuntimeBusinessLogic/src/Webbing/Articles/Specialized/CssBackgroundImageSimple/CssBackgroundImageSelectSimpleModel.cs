/*
 * Holds the five parts of one simple CSS background as plain strings, any of which may be null.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImageSimple
{
    public sealed class CssBackgroundImageSelectSimpleModel
    {
        public string ImageObjectID { get; set; }

        public string Size { get; set; }
        public string Position { get; set; }

        public string Attachment { get; set; }
        public string Repeat { get; set; }
    }
}
