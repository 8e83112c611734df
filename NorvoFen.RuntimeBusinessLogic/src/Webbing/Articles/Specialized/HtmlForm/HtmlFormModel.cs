/*
 * Holds the form-level settings of an HTML form article; HtmlFormController stores each under a
 * fixed key, and ElementCount sets how many indexed elements are read back.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
{
    public sealed class HtmlFormModel
    {
        public string ActionUrl { get; set; }
        public string EmailAddress { get; set; }
        public string EmailSubject { get; set; }

        public string ErrorPageUrl { get; set; }
        public string ErrorPageUrlTarget { get; set; }
        public string SuccessPageUrl { get; set; }
        public string SuccessPageUrlTarget { get; set; }
        public int ElementCount { get; set; }
    }
}
