namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.HtmlFragments
{
    /// <summary>
    /// A reusable HTML snippet; Title is the file name without extension.
    /// </summary>
    public sealed class HtmlFragment
    {
        public string Title
        {
            get;

            // ReSharper disable once MemberCanBePrivate.Global
            // ReSharper disable once UnusedMember.Local
            internal set;
        }


        public string Html
        {
            get;

            // ReSharper disable once MemberCanBePrivate.Global
            // ReSharper disable once UnusedMember.Local
            internal set;
        }
    }
}
