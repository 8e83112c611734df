/*
 * A fixed set of operation objects that callers compare by reference; the protected constructor
 * lets PageAccessOperation add page-specific operations while its private constructor keeps others
 * from creating more.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.AccessControl
{
    public class AccessOperation
    {
        protected AccessOperation()
        {
        }

        public static readonly AccessOperation Create = new AccessOperation();
        public static readonly AccessOperation Edit = new AccessOperation();
        public static readonly AccessOperation Delete = new AccessOperation();
        public static readonly AccessOperation Read = new AccessOperation();
    }

    public class PageAccessOperation : AccessOperation
    {
        private PageAccessOperation()
        {
        }

        public static readonly AccessOperation EditPageItem = new PageAccessOperation();
        public static readonly AccessOperation AddSubPages = new PageAccessOperation();
    }
}
