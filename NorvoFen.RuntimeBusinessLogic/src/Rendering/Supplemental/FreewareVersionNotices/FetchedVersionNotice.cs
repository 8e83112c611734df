/*
 * Carries an anchor template plus the anchor texts and link destinations that fill it.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices
{
    public sealed class FetchedVersionNotice
    {
        #region Properties

        public string AnchorTemplate { get; set; }
        public AnchorText[] AnchorTexts { get; set; }
        public LinkDestination[] LinkDestinations { get; set; }

        #endregion // Properties
    }
}
