/*
 * Holds the configuration items whose values changed and decides, from their preview elements,
 * whether a change should trigger a re-render.
 */
#nullable enable

#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

#endregion

// ReSharper disable once CheckNamespace
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
    #region Events

    public sealed class LayoutConfigurationItemValueChangesEventArgs : EventArgs
    {
        public LayoutConfigurationItemValueChangesEventArgs(IList<LayoutConfigurationItem>? items)
          => Items = items;

        public IList<LayoutConfigurationItem>? Items { get; }
    }

    public static class LayoutConfigurationItemValueChangesEventArgsExtensions
    {
        /// <summary>
        /// This is the plain negation of WantRender, so a null Items list gives false here.
        /// </summary>
        public static bool WantNoRender(this LayoutConfigurationItemValueChangesEventArgs args)
            => !WantRender(args);

        /// <summary>
        /// Returns true when there is no item list, when any item has a preview element that
        /// renders, or when no item has preview elements at all. It returns false only when some
        /// items have preview elements and none of those render. Example: item A with no previews
        /// and item B with one non-rendering preview gives false.
        /// </summary>
        public static bool WantRender(this LayoutConfigurationItemValueChangesEventArgs? args)
        {
            if (args?.Items == null)
            {
                return true;
            }
            if (args.Items.Any(item =>
                item.PreviewElements?.Any(p => p.Renders) == true))
            {
                return true;
            }

            if (args.Items.All(i => i.PreviewElements == null))
            {
                return true;
            }

            return false;
        }
    }

    #endregion
}
