namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages
{
    /// <summary>
    /// A helper class to contain progress info that should be passed from a sub-routine to an outer method.
    /// </summary>
    public class OrphanCheckProgressInfo
    {
        /// <summary>
        /// The asset that currently gets analyzed for being used or not
        /// </summary>
        public WebImageAsset ProgressAsset { get; set; }

        /// <summary>
        /// the asset that could have been used somewhere
        /// </summary>
        public WebImageAsset MatchAsset { get; set; }
    }
}
