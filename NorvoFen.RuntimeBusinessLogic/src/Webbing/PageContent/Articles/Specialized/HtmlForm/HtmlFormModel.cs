/*
 * Holds the form-level settings of an HTML form article.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm
{
    public sealed class HtmlFormModel
    {
        public HtmlFormModel()
        {
        }


        public string ActionUrl { get; set; }

        public string EmailAddress { get; set; }

        public string EmailSubject { get; set; }

        public string ErrorPageUrl { get; set; }

        public string ErrorPageUrlTarget { get; set; }

        public string SuccessPageUrl { get; set; }

        public string SuccessPageUrlTarget { get; set; }

        /// <summary>
        /// The number of element entries stored in the article, under indexes 1 through this value.
        /// </summary>
        public int ElementCount { get; set; }
    }
}
