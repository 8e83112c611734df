/*
 * Expands a notice so each anchor text and link destination appears as often as its Repeat yields
 * for its Count, e.g. a link with Count 3 becomes three entries. The template is copied as is.
 */
using System;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices
{
    public static class FetchedVersionNoticeExtensions
    {
        #region Methods

        public static FetchedVersionNotice Repeat(this FetchedVersionNotice model)
        {
            return new FetchedVersionNotice()
            {
                AnchorTemplate = model.AnchorTemplate,
                AnchorTexts = model.AnchorTexts.SelectMany((m) => m.Repeat(m.Count)).ToArray(),
                LinkDestinations = model.LinkDestinations.SelectMany((m) => m.Repeat(m.Count)).ToArray(),
            };
        }

        #endregion // Methods
    }
}
