namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
    /// <summary>
    /// Beschreibt die Art der Vorlage
    /// </summary>
    public enum ItemTemplateType
    {
        /// <summary>
        /// Unbekannt
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Standard-Artikel
        /// </summary>
        Article,
        /// <summary>
        /// Navigations-Artikel (eigentlich veraltet zu betrachten)
        /// </summary>
        Navigation,
        /// <summary>
        /// Artikel-Übersicht
        /// </summary>
        WebArticleOverview,
        /// <summary>
        /// Inhaltsverzeichnis 
        /// </summary>
        Toc,
        /// <summary>
        /// Datenbank
        /// </summary>
        Database,
        /// <summary>
        /// Formular
        /// </summary>
        Form,
    }
}
