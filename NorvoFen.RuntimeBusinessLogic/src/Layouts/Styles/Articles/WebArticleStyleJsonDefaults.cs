using System;
using System.Collections.Generic;
using System.Linq;
using ZetaShortPaths;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

/// <summary>
/// Class WebArticleStyleJsonDefaults
/// </summary>
internal static class WebArticleStyleJsonDefaults
{
	/// <summary>
	/// Built once on first use. Enum entries such as FeatureTypes.None stay typed values, while
	/// editorType is stored as its JSON string.
	/// </summary>
	private static readonly Lazy<Dictionary<string, object?>> DefaultForSettings = new(() =>
		new Dictionary<string, object?>
		{
			{ "mainCategory", null },
			{ "category", null },
			{ "uiName", null },
			{ "allowedAreas", null },
			{ "includeInRssFeed", false },
			{ "canEntail", true },
			{ "onlyForInlineEditing", false },
			{ "defaultItemTemplate", null },
			{ "editorType", ArticleEditorType.None.ToJsonValue() },
			{ "includeInSearchIndex", true },
			{ "alwaysBuildPage", false },
			{ "requiredFeature", FeatureTypes.None },
			{ "dialogWidthType", DialogSizeType.Pixel },
			{ "dialogWidthValue", 0 },
			{ "useDialogWidth", false },
			{ "dialogHeightType", DialogSizeType.Pixel },
			{ "dialogHeightValue", 0 },
			{ "useDialogHeight", false },
			{ "defaults", null },
			{ "userCanResizeDialog", true },
			{ "showHeadlineLabel", true },
			{ "headlineRequired", false },
			{ "showHeadline", true },
			{ "showGlobalFields", false },
			{ "orderPosition", 0 }
		});

	/// <summary>Ruft den einstellungs-Standardwert für einen bestimmten Schlüssel ab.</summary>
	/// <param name="key">Der Taste.</param>
	/// <param name="fallBack">Zurückfallwert, falls kein Wert gefunden wird.</param>
	/// <typeparam name="T">Der Typ des Wertes vom Zurückfallparameter.</typeparam>
	/// <returns>Der in den Standards hinterlegte.</returns>
	public static T? GetDefaultForSettings<T>(string key, T? fallBack = default) => (T)readDefault(DefaultForSettings.Value, key, fallBack);

	private static readonly Lazy<Dictionary<string, object?>> DefaultForField = new(() =>
		new Dictionary<string, object?>
		{
			{ "width", 0.0d },
			{ "height", 1.0d },
			{ "defaultValue", null },
			{ "isRequired", false },
			{ "allowReset", false },
			{ "required", false },
			{ "requiredIfHeadlineEmpty", false },
			{ "includeInSearchIndex", true },
			{ "displayName", null },
			{ "validationExpression", null },
			{ "validationFlags", null },
			{ "validationHelpText", null },
			{ "userInfoText", null },
			{ "showLabel", true },
			{ "occupyLabelSpace", false },
			{ "treatAsSingleLine", false },
			{ "treatHeightAsPixel", false },
			{ "visible", true },
			{ "ispassword", false },
			{ "treatassingleline", true },
			{ "largePreviewImage", false },
			{ "showCssInputFields", true },
			{ "maxcharacters", 0 },
			{ "initiallyexpanded", false },
			{ "showaspopup", true }
		});

	/// <summary>Ruft den feld-Standardwert für einen bestimmten Schlüssel ab.</summary>
	/// <param name="key">Der Taste.</param>
	/// <param name="fallBack">Zurückfallwert, falls kein Wert gefunden wird.</param>
	/// <returns>Der in den Standards hinterlegt.</returns>
	public static object? GetDefaultForField(string key, object? fallBack = null) => readDefault(DefaultForField.Value, key, fallBack);

	private static object? readDefault(IEnumerable<KeyValuePair<string, object?>> value, string key, object? fallBack)
	{
		// Keys match without regard to case, so "isPassword" finds "ispassword". Both
		// "treatAsSingleLine" (false) and "treatassingleline" (true) match either spelling, and
		// the first entry in dictionary order wins.
		foreach ( KeyValuePair<string, object?> kvp in value.Where(v => v.Key.EqualsNoCase(key)) )
		{
			// A key that exists with a null value returns null, not the fallback; the fallback is
			// used only when the key is missing.
			return kvp.Value;
		}

		return fallBack;
	}
}

/// <summary>Class WebArticleStyleJsonDefaultsHelper</summary>
internal static class WebArticleStyleJsonDefaultsHelper
{
	/// <summary>Prüft, ob der angegebene Wert dem Standardwert entspricht.</summary>
	/// <param name="key">Der Taste.</param>
	/// <param name="value">Der zu prüfende Wert.</param>
	/// <returns>Wenn der Wert dem entspricht, was im Standard ist, wird WAHR zurückgegeben.</returns>
	public static bool IsDefaultSettingValue(string key, object? value) => doCompare(WebArticleStyleJsonDefaults.GetDefaultForSettings<object>(key), value);

	/// <summary>Prüft, ob der angegebene Wert dem Standardwert entspricht.</summary>
	/// <param name="key">Der Taste.</param>
	/// <param name="value">Der zu prüfende Wert.</param>
	/// <returns>Wenn der Wert dem entspricht, was im Standard ist, wird WAHR zurückgegeben.</returns>
	public static bool IsDefaultFieldValue(string key, object? value) => doCompare(WebArticleStyleJsonDefaults.GetDefaultForField(key), value);

	/// <summary>
	/// Compares by case-insensitive ToString, so 0 matches "0" and false matches "False", but 0
	/// does not match "0.0" or 0.0d.
	/// </summary>
	private static bool doCompare(object? def, object? value)
	{
		if ((value == null) && (def == null))
		{
			return true;
		}

		// Null and an empty string count as equal here, so an empty value matches a null default.
		if ((value is null or string) && (def is null or string) && (string.IsNullOrEmpty(value as string)) && (string.IsNullOrEmpty(def as string)))
		{
			return true;
		}

		if ((value == null) || (def == null))
		{
			return false;
		}

		return value.ToString().EqualsNoCase(def.ToString());
	}
}
