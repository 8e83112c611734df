/*
 * Holds the six string parts of a background selection and turns them into CSS declarations.
 * AsString first writes a "background" shorthand built from the image and the color, then
 * "background-repeat", "background-size", "background-position" and "background-attachment"
 * declarations, and parts that are blank are skipped. The image ID is either written as it is or
 * resolved through the project's asset manager and a translator delegate that yields the URL.
 * TrimAll normalises all six parts in place before they are stored.
 */
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage
{
    public sealed class CssBackgroundImageSelectModel
    {
        /// <summary>
        /// Image-asset object ID, resolved through the project's asset manager when a project and
        /// translator are given.
        /// </summary>
        public string ImageObjectID { get; set; }

        public string Color { get; set; }

        public string Size { get; set; }

        public string Position { get; set; }

        public string Attachment { get; set; }

        public string Repeat { get; set; }
    }

    public static class CssBackgroundImageSelectModelExtensions
    {
        /// <summary>
        /// Maps a resolved image asset to the text placed inside url("...").
        /// </summary>
        public delegate string TranslateImageUrlDelegate(WebImageAsset asset);

        /// <summary>
        /// True only for a null model; a model whose parts are all blank is not treated as empty.
        /// </summary>
        public static bool IsEmpty(this CssBackgroundImageSelectModel model)
        {
            return model == null;
        }

        /// <summary>
        /// Each non-empty declaration goes through AppendLineIfNonEmpty in a fixed order, and the
        /// whole text is trimmed at the end. The model must not be null, because the helpers read
        /// its properties directly.
        /// </summary>
        public static string AsString(this CssBackgroundImageSelectModel model, WebProject webProject, CssBackgroundImageSelectModelExtensions.TranslateImageUrlDelegate translate)
        {
            var result = new System.Text.StringBuilder();
            result.AppendLineIfNonEmpty(getBackground(model, webProject, translate));
            result.AppendLineIfNonEmpty(getBackgroundRepeat(model));
            result.AppendLineIfNonEmpty(getBackgroundSize(model));
            result.AppendLineIfNonEmpty(getBackgroundPosition(model));
            result.AppendLineIfNonEmpty(getBackgroundAttachment(model));
            return result.ToString().Trim();
        }

        public static void TrimAll(this CssBackgroundImageSelectModel model)
        {
            // A null model is ignored; each part is passed through TrimIntelligent.
            if (model != null)
            {
                model.Attachment = model.Attachment.TrimIntelligent();
                model.Color = model.Color.TrimIntelligent();
                model.ImageObjectID = model.ImageObjectID.TrimIntelligent();
                model.Position = model.Position.TrimIntelligent();
                model.Repeat = model.Repeat.TrimIntelligent();
                model.Size = model.Size.TrimIntelligent();
            }
        }

        private static string getBackground(CssBackgroundImageSelectModel model, WebProject webProject, CssBackgroundImageSelectModelExtensions.TranslateImageUrlDelegate translate)
        {
            var result = new System.Text.StringBuilder();
            result.Append("background: ");
            bool some = false;

            if (!string.IsNullOrWhiteSpace(model.ImageObjectID))
            {
                // With no translator or no project, the raw ID is used as the URL. For ID "abc"
                // and color "#fff", the result is background: url("abc") #fff;
                if (translate == null || webProject == null)
                {
                    result.AppendFormat("url(\"{0}\") ", model.ImageObjectID);
                    some = true;
                }
                else
                {
                    var imageAsset = webProject.AssetManager.GetImageAssetByObjectIDLazy(model.ImageObjectID.Trim());
                    // An ID that does not resolve to an asset leaves the image out without any
                    // error.
                    if (imageAsset != null)
                    {
                        result.AppendFormat("url(\"{0}\") ", translate(imageAsset));
                        some = true;
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(model.Color))
            {
                result.AppendFormat("{0}", model.Color.Trim());
                some = true;
            }

            // Neither an image nor a color gives an empty string, which AsString then skips.
            if (!some)
            {
                return string.Empty;
            }
            // The trim removes the space after url(...) when there is no color, so an image alone
            // gives background: url("abc");
            return result.ToString().Trim() + ";";
        }

        /// <summary>
        /// This and the three helpers below it each return one "property: value;" declaration from
        /// the trimmed part, or an empty string when the part is blank.
        /// </summary>
        private static string getBackgroundRepeat(CssBackgroundImageSelectModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.Repeat))
            {
                return "background-repeat: " + model.Repeat.Trim() + ";";
            }
            return string.Empty;
        }

        private static string getBackgroundSize(CssBackgroundImageSelectModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.Size))
            {
                return "background-size: " + model.Size.Trim() + ";";
            }
            return string.Empty;
        }

        private static string getBackgroundPosition(CssBackgroundImageSelectModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.Position))
            {
                return "background-position: " + model.Position.Trim() + ";";
            }
            return string.Empty;
        }

        private static string getBackgroundAttachment(CssBackgroundImageSelectModel model)
        {
            if (!string.IsNullOrWhiteSpace(model.Attachment))
            {
                return "background-attachment: " + model.Attachment.Trim() + ";";
            }
            return string.Empty;
        }
    }
}
