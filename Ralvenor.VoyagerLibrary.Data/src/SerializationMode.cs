namespace Ralvenor.VoyagerLibrary.Data
{
    /// <summary>
    /// The serialization mode to use
    /// </summary>
    public enum SerializationMode
    {
        /// <summary>
        /// The property is assumed to be serialized into a string
        /// </summary>
        String
    }
}
