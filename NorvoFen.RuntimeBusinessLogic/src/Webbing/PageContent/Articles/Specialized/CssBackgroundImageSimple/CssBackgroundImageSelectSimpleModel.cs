/*
 * A plain mutable holder for a CSS background: an image object ID plus raw size, position,
 * attachment and repeat values, each rendered as the matching CSS property.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImageSimple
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
