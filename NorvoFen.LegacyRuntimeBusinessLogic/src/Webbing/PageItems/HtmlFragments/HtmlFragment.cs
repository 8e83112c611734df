/*
 * A named HTML snippet, holding the title and markup of one fragment file, settable only inside
 * this assembly.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.HtmlFragments
{
    public sealed class HtmlFragment
    {
        #region Public Properties (2) 

        public string Title { get; internal set; }

        public string Html { get; internal set; }

        #endregion Public Properties 
    }
}
