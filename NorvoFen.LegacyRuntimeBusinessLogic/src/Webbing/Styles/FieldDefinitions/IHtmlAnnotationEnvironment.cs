/*
 * Font face, size in points, and text and link colors for HTML annotations.
 */
using System.Drawing;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public interface IHtmlAnnotationEnvironment
	{
		string FontFace { get; }
		float FontSizeInPt { get; }
		Color TextColor { get; }
		Color LinkColor { get; }
	}
}
