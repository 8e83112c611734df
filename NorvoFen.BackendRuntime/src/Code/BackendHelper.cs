/*
 * Rewrites backend URLs and text placeholders to point at the effective base URL. That base comes
 * from the "alternativeBackendBaseUrl" app setting on each read, or else from the built-in
 * default, with trailing slashes trimmed. ReplaceDefaultBackendUrl swaps the literal default base,
 * then a regex rebases any remaining URL on the backend host.
 */
namespace NorvoFen.BackendRuntime.Code
{
    public static class BackendHelper
    {
        private const string DefaultBackendBaseUrl = "https://backend.example/17.0";

        public static string ExpandBackendUrlPlaceholder(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Null or empty text is returned unchanged; {DispatchUrl} becomes the base plus
                // "/dispatch".
                return text
                    .Replace("{DispatchUrl}", dispatchUrl)
                    .Replace("{BackendBaseUrl}", BaseUrl);
            }

            return text;
        }

        public static string ReplaceDefaultBackendUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return coreReplaceBaseUrlRegEx(url);
            }
            // else

            if (!url.Contains(DefaultBackendBaseUrl))
            {
                // URLs without the default base still reach the regex, which rebases any URL on
                // the backend host; null or empty input passes through as is.
                return coreReplaceBaseUrlRegEx(url);
            }
            // else

            string resultUrl = url.Replace(
                DefaultBackendBaseUrl,
                BaseUrl);

             return coreReplaceBaseUrlRegEx(resultUrl);
        }

        private static string coreReplaceBaseUrlRegEx(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            // The lazy match ends at the first slash after the host or at the end, so with base B
            // the path "16.0/a" becomes "B/a" and a bare "16.0" becomes "B/".
            const string replaceUrlWith = "https://backend.example/.*?($|/)";
            string resultUrl = System.Text.RegularExpressions.Regex.Replace(
                url,
                replaceUrlWith,
                BaseUrl + "/");
            return resultUrl;
        }

        private static string dispatchUrl
        {
            get
            {
                return BaseUrl + "/dispatch";
            }
        }

        public static string BaseUrl
        {
            get
            {
                string configUrl =
                    System.Configuration.ConfigurationManager.AppSettings["alternativeBackendBaseUrl"];
                string resultUrl =
                    (string.IsNullOrEmpty(configUrl)) ? DefaultBackendBaseUrl : configUrl;
                // Trimming keeps the appended "/dispatch" or "/" from doubling the slash.
                resultUrl = replaceEndingSlashes(resultUrl);
                return resultUrl;
            }
        }

        public static string BackendActivationServiceUrl
        {
            get
            {
                // Built on the default base, so the app setting does not change this URL.
                return DefaultBackendBaseUrl + "/WebServices/LicensingAndActivationService.asmx";
            }
        }

        private static string replaceEndingSlashes(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            else
            {
                return url.TrimEnd('/');
            }
        }
    }
}
