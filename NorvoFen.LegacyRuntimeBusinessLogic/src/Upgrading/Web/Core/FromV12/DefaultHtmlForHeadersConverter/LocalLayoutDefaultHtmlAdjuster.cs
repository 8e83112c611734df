/*
 * Chooses and runs the header conversion for a project that uses a local layout. Adjust reads the
 * project's native layout name and looks it up case-insensitively in a fixed table of five layout
 * names. It then hands the converter-scope storage, the cancellation object and the project to the
 * matching DiscreteItemAdjusterBase subclass. Layouts missing from the table, and projects without
 * a local layout, are left untouched.
 */
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter
{
    internal sealed class LocalLayoutDefaultHtmlAdjuster
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private readonly Cancelable _cancelable;
        private readonly IPersistentPairStorage _converterScopeStorage;

        [DebuggerStepThrough]
        public LocalLayoutDefaultHtmlAdjuster(
            IRuntimeBusinessLogicHost host,
            WebProject project,
            Cancelable cancelable,
            IPersistentPairStorage converterScopeStorage)
        {
            _host = host;
            _project = project;
            _cancelable = cancelable;
            _converterScopeStorage = converterScopeStorage;
        }

        public void Adjust()
        {
            if (LocalLayoutHelper.IsLocalLayout(_project)) {
                var layoutName = NativeLayoutNameHelper.GetNativeLayoutName(_project);
                // FirstOrDefault returns null when no name matches. For example, a native name of
                // travel stylish matches Travel Stylish and runs
                // DiscreteItemAdjusterTravelNeutralAndStylish.
                var pair = LayoutNames.FirstOrDefault(ln => string.Equals(ln.Item1, layoutName, System.StringComparison.InvariantCultureIgnoreCase));
                if (pair != null) {
                    // Cancellation is checked only after a match is found, right before the
                    // adjuster starts.
                    CancelHelper.CheckThrowCancel(_cancelable, null);
                    pair.Item2.Adjust(_converterScopeStorage, _cancelable, _project);
                }
            }
        }

        /// <summary>
        /// Builds a new array with fresh adjuster instances on every read. Info Blue and Info Green
        /// share one adjuster class, as do Travel Neutral and Travel Stylish.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<MyTuple<string, DiscreteItemAdjusterBase>> LayoutNames
        {
            get {
                return new[] {
                             new MyTuple<string, DiscreteItemAdjusterBase>("Clean Style", new DiscreteItemAdjusterCleanStyle()),
                             new MyTuple<string, DiscreteItemAdjusterBase>("Info Blue", new DiscreteItemAdjusterInfoBlueAndGreen()),
                             new MyTuple<string, DiscreteItemAdjusterBase>("Info Green", new DiscreteItemAdjusterInfoBlueAndGreen()),
                             new MyTuple<string, DiscreteItemAdjusterBase>("Travel Neutral", new DiscreteItemAdjusterTravelNeutralAndStylish()),
                             new MyTuple<string, DiscreteItemAdjusterBase>("Travel Stylish", new DiscreteItemAdjusterTravelNeutralAndStylish())
                         };
            }
        }
    }
}
