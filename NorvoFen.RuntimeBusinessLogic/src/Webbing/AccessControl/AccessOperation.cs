/*
 * Represents access kinds as four fixed singleton instances that carry no data, so operations are
 * told apart only by object identity.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.AccessControl
{
    public class AccessOperation
    {
        #region Konstruktor

        /// <summary>
        /// Protected, so only subclasses such as PageAccessOperation can add further operations.
        /// </summary>
        protected AccessOperation()
        {
        }
        
        #endregion

        #region Accesstypen

        public static readonly AccessOperation Create = new AccessOperation();

        public static readonly AccessOperation Edit = new AccessOperation();

        public static readonly AccessOperation Delete = new AccessOperation();

        public static readonly AccessOperation Read = new AccessOperation();

        #endregion
    } // class AccessOperation
}
