/*
 * Formats a planning item as one log line, returning "(null)" for a null model; dates use the
 * culture's short "g" pattern.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.TimePlanning.General;

public static class TimePlanningGeneralItemModelExtensions
{
	public static string Dump(this TimePlanningGeneralItemModel model)
	{
		if (model == null)
		{
			return "(null)";
		}

		return
			$"ID = {model.ID}, " +
			$"valid from = „{model.ValidFrom:g}“, valid to = „{model.ValidTo:g}“, " +
			$"title = „{model.Title}“, type = „{model.Type}“, state = „{model.State}“.";
	}
}
