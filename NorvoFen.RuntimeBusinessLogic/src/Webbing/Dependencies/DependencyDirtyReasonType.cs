/*
 * Internal dirty reason states with localized descriptions. Dirty is 0, so
 * default(DependencyDirtyReasonType) is Dirty rather than Undefined, which is 2.
 */
using NorvoFen.RuntimeBase.Localization;
using Resources=NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
    enum DependencyDirtyReasonType
    {
        [LocalizableDescription( "Str_Description_Dirty", typeof( Resources ) )]
        Dirty,

        [LocalizableDescription( "Str_Description_Built", typeof( Resources ) )]
        Built,

        [LocalizableDescription( "Str_Description_Undefined", typeof( Resources ) )]
        Undefined
    }
}
