namespace NorvoFen.RuntimeBusinessLogic.Webbing.AccessControl
{
    /// <summary>
    /// Page-specific operations are declared as AccessOperation, so they can be passed wherever the
    /// base kinds are accepted.
    /// </summary>
    public class PageAccessOperation : AccessOperation
    {
        private PageAccessOperation()
        {
            
        }

        #region Accesstypen

        /// <summary>
        /// Editieren von Artikeln (auf Seiten).
        /// </summary>
        public static readonly AccessOperation EditArticle= new PageAccessOperation();
        /// <summary>
        /// Hinzufügen von Unterseiten.
        /// </summary>
        public static readonly AccessOperation AddSubPages = new PageAccessOperation();
        #endregion


    }
}
