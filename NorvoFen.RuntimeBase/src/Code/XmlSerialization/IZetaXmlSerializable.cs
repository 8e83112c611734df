using System.Xml;

namespace NorvoFen.RuntimeBase.Code.XmlSerialization {
	/// <summary>
	/// Any provider object that can load and store its content from/to Xml
	/// (such as a content provider or editor) must implement the
	/// <see cref="IZetaXmlSerializable"/> interface. Providers are typically
	/// comprised of several class instances which must be able to deserialize
	/// their contents from a stream of xml data and serialize them to an
	/// Xml file.
	/// </summary>
	public interface IZetaXmlSerializable {
		/// <summary>
		/// Gets a string containing the Xml type name with dot separated elements
		/// defining the derivation history of this instance.
		/// </summary>
		string XmlTypeName {
			// The dot-separated derivation chain lets a loader identify the concrete type of a
			// stored element.
			get;
		}
		/// <summary>
		/// Loads the contents of the element to the current implementing instance.
		/// </summary>
		/// <param name="node">Node of type <see cref="XmlElement"/> that was identified for
		/// deserialization</param>
		/// <param name="mode">mode to descern how deep this should be executed</param>
		void LoadFromXml(XmlNode node, ZetaSerializationMode mode);
		/// <summary>
		/// Saves the contents of the implementing instance to the given element.
		/// </summary>
		/// <param name="node">Node to save contents to</param>
		/// <param name="mode">mode to descern how deep this should be executed</param>
		void StoreToXml(XmlElement node, ZetaSerializationMode mode);
	}

}
