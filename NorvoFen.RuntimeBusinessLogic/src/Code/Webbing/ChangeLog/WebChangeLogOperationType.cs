/*
 * Change log operation kinds with localized descriptions. Unknown is last, with implicit value 3,
 * so default(WebChangeLogOperationType) is New rather than Unknown.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using NorvoFen.RuntimeBase.Code.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog
{
    public enum WebChangeLogOperationType
    {
        [LocalizableDescription( "Str_Description_New", typeof( Resources ) )]
        New,

        [LocalizableDescription( "Str_Description_Modify", typeof( Resources ) )]
        Modify,

        [LocalizableDescription( "Str_Description_Delete", typeof( Resources ) )]
        Delete,

        [LocalizableDescription( "Str_Description_Unknown", typeof( Resources ) )]
        Unknown
    }
}
