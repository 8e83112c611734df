namespace NorvoFen.RuntimeBusinessLogic.Webbing.Locking
{
    public enum LockDepth
    {
        /// <summary>
        /// Includes the lock for assets and their inheritances
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        Deep, 

        /// <summary>
        /// Take care only about this item, not about its assets or inheritances.
        /// </summary>
        Shallow
    }
}
