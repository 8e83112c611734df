namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Preview
{
    /// <summary>
    /// Unexpanded templates; the $(...) placeholders are replaced with real values elsewhere.
    /// </summary>
    public static class GeneralPreviewHelper
    {
        /// <summary>
        /// The default local "Preview Url" used in the "Settings" > "Project" > "Web Server Base URLs" form.
        /// </summary>
        /// <example>
        /// <code>
        /// http://localhost:8080/show/pages/default.html
        /// </code>
        /// </example>
        public static string DefaultLocalPreviewUrlUnexpanded => "$(PreviewWebServerUrl)/$(PageRelativePreviewPathVirtual)";

        /// <summary>
        /// The default local "Output File Url" used in the "Settings" > "Project" > "Web Server Base URLs" form.
        /// </summary>
        /// <example>
        /// <code>
        /// http://localhost:8080/build/website/pages/default.html
        /// </code>
        /// </example>
        public static string DefaultLocalOutputUrlUnexpanded => "$(OutputWebServerUrl)/$(PageRelativeOutputPathVirtual)";


        /// <summary>
        /// The default internet "Web Site Rooturl" used in the "Settings" > "Project" > "Web Server Base URLs" form.
        /// </summary>
        /// <example>
        /// <code>
        /// https://srv1.mydomain.com/myproject/supplemental-external-previewing/index.html
        /// </code>
        /// </example>
        public static string ExternalPreviewingRootUrlUnexpanded => "$(OutputWebServerRootUrl)supplemental-external-previewing/index.html";
    }
}
