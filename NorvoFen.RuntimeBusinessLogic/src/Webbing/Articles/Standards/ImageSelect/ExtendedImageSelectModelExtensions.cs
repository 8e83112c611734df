/*
 * Adds TrimAll for ImageSelectModel, which trims the image object ID in place and does nothing for
 * a null model.
 */
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Standards.ImageSelect
{
    public static class ExtendedImageSelectModelExtensions
    {
        #region Public Methods (1) 

        public static void TrimAll(this ImageSelectModel model)
        {
            if (model != null)
            {
                model.ImageObjectID = model.ImageObjectID.TrimIntelligent();
            }
        }

        #endregion Public Methods 
    }
}
