namespace NorvoFen.RuntimeBase.Code.Model {
    /// <summary>
    /// An empty object my have an ID but is regarded as an empty or
    /// undefined state of any object.
    /// </summary>
    public interface IEmpty {
        /// <summary>
        /// Gets a boolean value that tells whether the implementing instance
        /// is equal to an empty instance.
        /// </summary>
	    bool IsEmpty { get; }
    }
}
