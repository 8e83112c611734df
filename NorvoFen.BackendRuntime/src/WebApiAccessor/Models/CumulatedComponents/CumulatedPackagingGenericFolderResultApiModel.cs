/*
 * Result for one packaging generic folder: an up-to-date flag, ID, inline bytes, a download URL,
 * relative folder, version and a delete-before-copy flag.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.CumulatedComponents
{
    public sealed class CumulatedPackagingGenericFolderResultApiModel
    {
        public bool YourVersionIsUpToDate { get; set; }
        public string PackagingGenericFolderID { get; set; }
        public byte[] ContentBytes { get; set; }
        public string DirectDownloadFromUrl { get; set; }
        public string RelativeContentFolderName { get; set; }
        public string IsVersionNumber { get; set; }
        public bool DeleteDestinationContentBeforeCopyingNew { get; set; }
        /// <summary>
        /// These extras use CumulatedInfoValueApiModel, not the article-group key/value type.
        /// </summary>
        public CumulatedInfoValueApiModel[] AdditionalInfos { get; set; }
    }
}
