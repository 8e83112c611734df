namespace NorvoFen.RuntimeBusinessLogic.Webbing.Editing;

public enum EditingMode
{
	/// <summary>
	/// The editing state says whether a record already exists in storage.
	/// </summary>
	Normal, // regulärer Datensatz in der Datenbank/Datei
	TemporaryNew, // temporärer Datensatz noch nicht in der Datenbank/Datei
	TemporaryExisting // temporärer Datensatz, der aber schon in der Datei/Datenbank existiert
}
