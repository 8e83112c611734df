namespace NorvoFen.RuntimeBase.Code.App {

	/// <summary>
	/// Handler.
	/// </summary>
	public delegate void ExceptionOccuredEventHandler(object sender, ExceptionOccuredEventArgs args);
}
