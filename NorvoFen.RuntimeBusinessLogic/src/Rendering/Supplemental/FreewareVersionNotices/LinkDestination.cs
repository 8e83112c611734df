/*
 * One link URL plus the Count that sets how many copies Repeat makes of it.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices
{
    public sealed class LinkDestination
    {
        #region Properties

        public string Url { get; set; }
        public int Count { get; set; }

        #endregion // Properties
    }
}
