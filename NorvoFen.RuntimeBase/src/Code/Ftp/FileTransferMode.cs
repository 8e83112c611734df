namespace NorvoFen.RuntimeBase.Code.Ftp {
	/// <summary>
	/// Defines the mode to transfer a file
	/// </summary>
	public enum FileTransferMode {
		/// <summary>
		/// A binary transfer, may need to ensure that the client data is not changed
		/// </summary>
		Binary,
		/// <summary>
		/// An ASCII transfer, implies proper line break match between client and server.
		/// </summary>
		Ascii
	}
}
