namespace NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl;

public sealed class FaviconsEtAlValuesModel
{
}
