namespace NorvoFen.RuntimeBase.Code.Model {
    /// <summary>
    /// Provides an enumeration of commit states for objects that
    /// can be persisted to the backend.
    /// </summary>
    public enum CommitState {
        /// <summary>
        /// The object is unmodified in memory thatn means it exists on the backend
        /// already and was not changed after.
        /// </summary>
        Unmodified,
        /// <summary>
        /// The object is modified..thata means different in memory than the
        /// backend version.
        /// </summary>
        Modified,
    }
}
