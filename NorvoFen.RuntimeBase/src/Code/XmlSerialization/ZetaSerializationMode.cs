namespace NorvoFen.RuntimeBase.Code.XmlSerialization {
	/// <summary>
	/// Method of Xml serialization.
	/// </summary>
	public enum ZetaSerializationMode {
		/// <summary>
		/// Serialize deep.
		/// </summary>
		Deep,
		/// <summary>
		/// Serialize shallow only.
		/// </summary>
		Shallow
	}
}
