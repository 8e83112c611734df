/*
 * Guards the merge: if either text is null or whitespace the other is returned unchanged, so
 * DoMerge only ever receives two non-blank texts.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
    abstract class BaseRewriteTextMerger
    {
        protected abstract string DoMerge(string fullFileContentToMergeInto, string fullFileToMergeFrom);
        public string Merge(string fullFileContentToMergeInto, string fullFileToMergeFrom)
        {
            if (string.IsNullOrWhiteSpace(fullFileContentToMergeInto))
            {
                return fullFileToMergeFrom;
            }

            if (string.IsNullOrWhiteSpace(fullFileToMergeFrom))
            {
                return fullFileContentToMergeInto;
            }

            return DoMerge(fullFileContentToMergeInto, fullFileToMergeFrom);
        }
    }
}
