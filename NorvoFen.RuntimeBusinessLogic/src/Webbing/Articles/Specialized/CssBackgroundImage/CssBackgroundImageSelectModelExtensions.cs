/*
 * Renders a CssBackgroundImageSelectModel into CSS declaration text and normalises its values.
 * AsString joins up to five declarations in a fixed order: background shorthand, repeat, size,
 * position, attachment. Each comes from a helper that returns an empty string for a blank value,
 * so that declaration is skipped. Image IDs become url() text, either raw or through a
 * TranslateImageUrlDelegate when a project is also given.
 */
using System;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.CssBackgroundImage
{
    public static class CssBackgroundImageSelectModelExtensions
    {
        /// <summary>
        /// True only for a null reference; a model whose properties are all blank still counts as
        /// non-empty.
        /// </summary>
        public static bool IsEmpty(this CssBackgroundImageSelectModel model)
        {
            return model == null;
        }

        /// <summary>
        /// Example: ImageObjectID "abc", Color "#fff", Repeat "no-repeat" and no project give
        /// "background: url('abc') #fff;" followed by "background-repeat: no-repeat;", and the
        /// final Trim drops surrounding whitespace.
        /// </summary>
        public static string AsString(
            [CanBeNull] this CssBackgroundImageSelectModel model, 
            [CanBeNull] WebProject webProject, [CanBeNull] TranslateImageUrlDelegate translate)
        {
            var sb = new StringBuilder();

            sb.AppendLineIfNonEmpty(getBackground(model, webProject, translate));
            sb.AppendLineIfNonEmpty(getBackgroundRepeat(model));
            sb.AppendLineIfNonEmpty(getBackgroundSize(model));
            sb.AppendLineIfNonEmpty(getBackgroundPosition(model));
            sb.AppendLineIfNonEmpty(getBackgroundAttachment(model));

            return sb.ToString().Trim();
        }

        #region helpers

        /// <summary>
        /// Maps a resolved image asset to the URL text placed inside url('...').
        /// </summary>
        public delegate string TranslateImageUrlDelegate(WebImageAsset asset);

        /// <summary>
        /// Replaces each of the six properties with its TrimIntelligent result; a null model is
        /// ignored.
        /// </summary>
        public static void TrimAll(this CssBackgroundImageSelectModel model)
        {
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

        /// <summary>
        /// Builds the shorthand from image and colour. Without both project and translate the raw
        /// ID is written; with both, the trimmed ID is looked up, and an unresolved asset adds no
        /// url(). If neither part was written the result is empty, e.g. an unknown image and no
        /// colour give no background declaration.
        /// </summary>
        private static string getBackground(
            [NotNull] CssBackgroundImageSelectModel model,
            [CanBeNull] WebProject webProject, [CanBeNull] TranslateImageUrlDelegate translate)
        {
            var result = new StringBuilder();
            result.Append("background: ");

            var written = false;

            if (string.IsNullOrWhiteSpace(model.ImageObjectID) is false)
            {
                if (translate == null || webProject == null)
                {
                    result.AppendFormat("url('{0}') ", model.ImageObjectID);
                    written = true;
                }
                else
                {
                    // ReSharper disable PossibleNullReferenceException
                    var asset = webProject.AssetManager.GetImageAssetByObjectIDLazy(model.ImageObjectID.Trim());
                    // ReSharper restore PossibleNullReferenceException

                    if (asset != null)
                    {
                        result.AppendFormat("url('{0}') ", translate(asset));
                        written = true;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(model.Color) is false)
            {
                result.AppendFormat("{0}", model.Color.Trim());
                written = true;
            }

            if (written is false) 
                return string.Empty;

            // Trims the trailing space that url('...') leaves when no colour follows, then closes
            // the declaration.
            return result.ToString().Trim() + ";";
        }

        /// <summary>
        /// This and the three helpers below emit "background-&lt;name&gt;: &lt;trimmed value&gt;;",
        /// or an empty string for a blank value.
        /// </summary>
        private static string getBackgroundRepeat([NotNull] CssBackgroundImageSelectModel model)
        {
            return string.IsNullOrWhiteSpace(model.Repeat) is false
                       ? String.Format("background-repeat: {0};", model.Repeat.Trim())
                       : string.Empty;
        }

        private static string getBackgroundSize([NotNull] CssBackgroundImageSelectModel model)
        {
            return string.IsNullOrWhiteSpace(model.Size) is false
                       ? String.Format("background-size: {0};", model.Size.Trim())
                       : string.Empty;
        }

        private static string getBackgroundPosition([NotNull] CssBackgroundImageSelectModel model)
        {
            return string.IsNullOrWhiteSpace(model.Position) is false
                       ? String.Format("background-position: {0};", model.Position.Trim())
                       : string.Empty;
        }

        private static string getBackgroundAttachment([NotNull] CssBackgroundImageSelectModel model)
        {
            return string.IsNullOrWhiteSpace(model.Attachment) is false
                       ? String.Format("background-attachment: {0};", model.Attachment.Trim())
                       : string.Empty;
        }

        #endregion
    }
}
