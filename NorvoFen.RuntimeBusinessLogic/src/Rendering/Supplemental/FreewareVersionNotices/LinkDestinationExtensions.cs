/*
 * Repeat returns the given destination followed by count minus one clones. For example, count 3
 * gives the original plus two clones, and a count of 0 or less gives the original alone.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices
{
    public static class LinkDestinationExtensions
    {
        #region Methods

        /// <summary>
        /// Only Url is copied, so each clone keeps a Count of zero.
        /// </summary>
        private static LinkDestination Clone(this LinkDestination model)
        {
            var results = new LinkDestination()
            {
                Url = model.Url,
            };

            return results;
        }

        public static IEnumerable<LinkDestination> Repeat(this LinkDestination model,
            int count)
        {
            var results = new List<LinkDestination>() { model };

            for(var i = 1 ; i < count ; ++i)
                results.Add(model.Clone());

            return results;
        }

        #endregion // Methods
    }
}
