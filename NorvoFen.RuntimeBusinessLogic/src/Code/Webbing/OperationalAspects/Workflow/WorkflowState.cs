/*
 * Workflow states with localized descriptions looked up by resource key. Unknown is 0, so
 * default(WorkflowState) is Unknown, and Editing through Rejected run from 1 to 4.
 */
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using Label = NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems.Label;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow
{
    public enum WorkflowState
    {
        [LocalizableDescription( "Str_Description_Unknown", typeof( Resources ) )]
        Unknown ,

        [LocalizableDescription( "Str_Description_Editing", typeof( Resources ) )]
        Editing ,

        [LocalizableDescription( "Str_Description_Forwarded", typeof( Resources ) )]
        Forwarded ,

        [LocalizableDescription( "Str_Description_Released", typeof( Resources ) )]
        Released ,

        /// <summary>
        /// Rejected is last, at 4; inserting a member before it would renumber it.
        /// </summary>
        [LocalizableDescription( "Str_Description_Rejected", typeof( Resources ) )]
        Rejected
    }
}
