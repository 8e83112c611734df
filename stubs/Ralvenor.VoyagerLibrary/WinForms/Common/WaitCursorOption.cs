// Stand-in for the maker's Ralvenor.VoyagerLibrary: where a WaitCursor shows and when.
namespace Ralvenor.VoyagerLibrary.WinForms.Common
{
    using System;

    [Flags]
    public enum WaitCursorOption
    {
        /// <summary>The whole application shows the wait cursor at once.</summary>
        None = 0,

        /// <summary>Only the owning form shows the wait cursor.</summary>
        ForOwningForm = 1,

        /// <summary>The cursor changes only if the work lasts longer than a short delay.</summary>
        WithMinimalDelay = 2
    }

    public static class WaitCursorOptions
    {
        public const WaitCursorOption WithMinimalDelay = WaitCursorOption.WithMinimalDelay;
    }
}
