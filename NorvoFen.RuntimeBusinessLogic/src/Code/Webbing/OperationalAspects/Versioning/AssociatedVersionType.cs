/*
 * Kinds of item a version can belong to, each with a localized description looked up by resource
 * key. Values are implicit, running from Unknown at 0 to UnversionedAsset at 5.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using NorvoFen.RuntimeBase.Code.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning
{
    public enum AssociatedVersionType
    {
        [LocalizableDescription( "Str_Description_Unknown", typeof( Resources ) )]
        Unknown,

        [LocalizableDescription( "Str_Description_FileAsset", typeof( Resources ) )]
        FileAsset,

        [LocalizableDescription( "Str_Description_ImageAsset", typeof( Resources ) )]
        ImageAsset,

        [LocalizableDescription( "Str_Description_Article", typeof( Resources ) )]
        Article,

        [LocalizableDescription( "Str_Description_Database", typeof( Resources ) )]
        Database,

        /// <summary>
        /// This is the last member; inserting a new member above it would renumber it.
        /// </summary>
        [LocalizableDescription( "Str_Description_UnversionedAsset", typeof( Resources ) )]
        UnversionedAsset
    }
}
