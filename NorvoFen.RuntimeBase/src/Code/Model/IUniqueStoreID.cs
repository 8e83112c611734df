namespace NorvoFen.RuntimeBase.Code.Model {
    /// <summary>
    /// Gets a unique string that can be used to store the instance in a
    /// collection like e.g. an array list or dictionary and is found
    /// on later occations again.
    /// </summary>
    /// <remarks>
    /// Delivers a method to for this, see <see cref="IdentifierFactory"/>.
    /// </remarks>
    public interface IUniqueStoreID {
        /// <summary>
        /// Gets a uniquified string that can be used to re-locate an equal
        /// instance of this object on the backend.
        /// </summary>
        string UniqueStoreID {
            // Must stay stable for the same backend object, because it is used as a lookup key
            // across instances.
            get;
        }
    }
}
