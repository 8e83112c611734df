// The project's own conversion between colours and their HTML notation for the colour fields and layouts ("#RRGGBB"; reading hands on to the EnterpriseLibrary's ImageHelper).
using System.Drawing;
using System.Globalization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Imaging
{
	public static class ImageEditingColorHelper
	{
		public static string ConvertColorToHtmlColor(Color color)
		{
			return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}

		/// <summary>
		/// Null when the text is no colour.
		/// </summary>
		public static Color? ConvertHtmlColorToColor(string htmlColor)
		{
			return Ralvenor.EnterpriseLibrary.Tools.ImageHelper.ConvertHtmlColorToColor(htmlColor);
		}
	}
}
