/*
 * Turns a CSS background model into declaration text. AsString joins the output of five builders,
 * one for each CSS property, and skips the empty ones. The background shorthand carries only the
 * image URL. That URL is either the raw object ID or, when a project and a translator are both
 * given, the translated URL of the matching asset.
 */
using System.Text;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImageSimple
{
    public static class CssBackgroundImageSelectSimpleModelExtensions
    {
        /// <summary>
        /// A model counts as empty only when it is null; a model whose parts are all blank is not
        /// empty.
        /// </summary>
        public static bool IsEmpty(this CssBackgroundImageSelectSimpleModel model)
        {
            return model == null;
        }

        /// <summary>
        /// The shorthand comes first because in CSS a shorthand resets the longhand properties, so
        /// the repeat, size, position and attachment lines that follow can override it. Example:
        /// ImageObjectID abc and Repeat no-repeat with no project give background: url('abc');
        /// followed by background-repeat: no-repeat;.
        /// </summary>
        public static string AsString(this CssBackgroundImageSelectSimpleModel model, WebProject webProject, TranslateImageUrlDelegate translate)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLineIfNonEmpty(getBackground(model, webProject, translate));
            builder.AppendLineIfNonEmpty(getBackgroundRepeat(model));
            builder.AppendLineIfNonEmpty(getBackgroundSize(model));
            builder.AppendLineIfNonEmpty(getBackgroundPosition(model));
            builder.AppendLineIfNonEmpty(getBackgroundAttachment(model));
            return builder.ToString().Trim();
        }

        /// <summary>
        /// Does nothing for a null model; otherwise each of the five parts is replaced by its
        /// TrimIntelligent result.
        /// </summary>
        public static void TrimAll(this CssBackgroundImageSelectSimpleModel model)
        {
            if (model != null)
            {
                model.Attachment = model.Attachment.TrimIntelligent();
                model.ImageObjectID = model.ImageObjectID.TrimIntelligent();
                model.Position = model.Position.TrimIntelligent();
                model.Repeat = model.Repeat.TrimIntelligent();
                model.Size = model.Size.TrimIntelligent();
            }
        }

        /// <summary>
        /// Returns an empty string when there is no image ID, or when a project and translator are
        /// given but no asset matches the trimmed ID. The raw ID is used only when either of them
        /// is null.
        /// </summary>
        static string getBackground(CssBackgroundImageSelectSimpleModel model, WebProject webProject, TranslateImageUrlDelegate translate)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("background: ");

            bool hasContent = false;
            if (string.IsNullOrWhiteSpace(model.ImageObjectID) == false)
            {
                if (translate == null || webProject == null)
                {
                    builder.AppendFormat("url('{0}') ", model.ImageObjectID);
                    hasContent = true;
                }
                else
                {
                    WebImageAsset asset = webProject.AssetManager.GetImageAssetByObjectIDLazy(model.ImageObjectID.Trim());
                    if (asset != null)
                    {
                        builder.AppendFormat("url('{0}') ", translate(asset));
                        hasContent = true;
                    }
                }
            }

            if (hasContent == false)
            {
                return string.Empty;
            }

            return builder.ToString().Trim() + ";";
        }


        static string getBackgroundRepeat(CssBackgroundImageSelectSimpleModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Repeat) == false)
            {
                return $"background-repeat: {model.Repeat.Trim()};";
            }

            return string.Empty;
        }

        static string getBackgroundSize(CssBackgroundImageSelectSimpleModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Size) == false)
            {
                return $"background-size: {model.Size.Trim()};";
            }

            return string.Empty;
        }

        static string getBackgroundPosition(CssBackgroundImageSelectSimpleModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Position) == false)
            {
                return $"background-position: {model.Position.Trim()};";
            }

            return string.Empty;
        }

        static string getBackgroundAttachment(CssBackgroundImageSelectSimpleModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Attachment) == false)
            {
                return $"background-attachment: {model.Attachment.Trim()};";
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps an image asset to the URL written inside url(...).
        /// </summary>
        public delegate string TranslateImageUrlDelegate(WebImageAsset asset);
    }
}
