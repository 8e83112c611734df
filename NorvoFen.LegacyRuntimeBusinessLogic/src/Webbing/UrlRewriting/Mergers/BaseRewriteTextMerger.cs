/*
 * Merges generated rewrite text into an existing server file's text. If either text is blank, the
 * other is returned unchanged, so DoMerge in a subclass only ever receives two non-blank texts.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
    internal abstract class BaseRewriteTextMerger
    {
        public string Merge(string fullFileContentToMergeInto, string fullFileToMergeFrom)
        {
            if (string.IsNullOrWhiteSpace(fullFileContentToMergeInto))
                return fullFileToMergeFrom;
            if (string.IsNullOrWhiteSpace(fullFileToMergeFrom))
                return fullFileContentToMergeInto;

            return DoMerge(fullFileContentToMergeInto, fullFileToMergeFrom);
        }

        protected abstract string DoMerge(
            string fullFileContentToMergeInto, // file text
            string fullFileToMergeFrom // file text
            );
    }
}
