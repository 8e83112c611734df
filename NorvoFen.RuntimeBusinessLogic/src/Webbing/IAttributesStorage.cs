using NorvoFen.CommonInterfaces;


namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    /// <summary>
    /// Defines an object as a container of arbitrarily set attributes (similar to HTML attribut implementation).
    /// </summary>
    public interface IAttributesStorage
    {
        /// <summary>
        /// Names=>Values provided in a collection.
        /// </summary>
        StringStringDictionary Attributes { get; }
    }
}
