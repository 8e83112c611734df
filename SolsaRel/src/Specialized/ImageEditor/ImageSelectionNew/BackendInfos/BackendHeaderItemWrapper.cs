/*
 * Wraps a BaseImageSelectionInfo with per-item strip state: a position index, a paint state, a
 * drag state and a string key. The extension methods compare two wrappers by Index alone and treat
 * null as empty. As a result, two different wrappers at the same index count as equal.
 */
using System;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Configuration;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos
{
    [System.Diagnostics.DebuggerDisplay("Layout index = {Index}")]
    internal sealed class BackendHeaderItemWrapper
    {
        public BackendHeaderItemWrapper()
        {
            // Each instance gets a new GUID string, so two wrappers around the same info still
            // have different keys.
            this.Unique = Guid.NewGuid().ToString();
        }

        // Unique "table key"
        public string Unique { get; private set; }

        // backref
        public BaseImageSelectionInfo UnderlyingInfo { get; set; }

        /// <summary>
        /// Horizontal position in the strip. The draw and item rectangles multiply it by the block
        /// stride to get x.
        /// </summary>
        public int Index { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Flags read by the painter; only Selected and Hover change the frame image.
        /// </summary>
        public ItemState State { get; set; }

        public DragState DragState { get; set; }
    }

    internal static class BackendInfoWrapperExtensions
    {
        /// <summary>
        /// Returns false for two nulls, true when exactly one side is null, and otherwise true only
        /// if the indices differ. For every input it is the opposite of IsEqualTo.
        /// </summary>
        public static bool WasChanged(this BackendHeaderItemWrapper before, BackendHeaderItemWrapper after)
        {
            if (before.IsEmpty() && after.IsEmpty())
            {
                return false;
            }

            if (before.IsEmpty() || after.IsEmpty())
            {
                return true;
            }

            return before.Index != after.Index;
        }

        private static bool IsEmpty(this BackendHeaderItemWrapper one)
        {
            return one == null;
        }

        /// <summary>
        /// Two nulls are equal, and null never equals an instance. Wrappers are compared by Index
        /// only, so Unique and UnderlyingInfo are ignored.
        /// </summary>
        public static bool IsEqualTo(this BackendHeaderItemWrapper one, BackendHeaderItemWrapper two)
        {
            if (one.IsEmpty() && two.IsEmpty())
            {
                return true;
            }

            if (one.IsEmpty() || two.IsEmpty())
            {
                return false;
            }

            return one.Index == two.Index;
        }
    }
}
