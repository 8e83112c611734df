/*
 * String constants describing an older header layout: area and article style names, field names,
 * attribute keys and two German placeholder texts.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter;

internal static class HeaderDimensions
{
	#region WorkingCopy

	/// <summary>
	/// The area name and the article style name share the same value, "Header".
	/// </summary>
	internal const string OldAreaName = "Header";
	internal const string OldArticleStyle = "Header";
	internal const string OldArticleStyleFieldText = "Text";
	internal const string OldArticleStyleFieldImage = "Bild";
	internal const string OldAttributeHeaderImage = "header_image";
	internal const string OldAttributeHeaderTitle = "header_title";
	internal const string OldAttributeHeaderText = "header_text";
	internal const string OldAttributeHeaderTitleIgnoreText = "Inhalte bearbeiten";
	internal const string OldAttributeHeaderTextIgnoreText = "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".";

	#endregion
}
