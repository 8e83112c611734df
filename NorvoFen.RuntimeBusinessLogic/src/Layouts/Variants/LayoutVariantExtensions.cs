#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using ZetaShortPaths;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Variants
{
	public static class LayoutVariantExtensions
	{
		/// <summary>
		/// Builds name/value templates with precedence variant values, then layout values, then
		/// configuration defaults or formulas; the first source to supply a UniqueID wins and later
		/// duplicates are skipped.
		/// </summary>
		public static IEnumerable<TextTemplate> GetAsTextTemplates(this LayoutVariant variant, Layout layout)
		{
			var propList = new List<TextTemplate>();
			var uniqueIDs = new HashSet<string>();
			if (variant != null)
			{
				propList.AddRange(
					variant.Values.Where(v => v.UniqueID != null)
					       .Select(
						       v =>
						       {
							       // Recording the ID here is what lets the layout and
							       // configuration passes skip it; AddRange enumerates eagerly, so
							       // the set is filled before the next pass runs.
							       uniqueIDs.Add(v.UniqueID);
							       return new TextTemplate {Name = v.UniqueID, Value = v.Value};
						       }));
			}

			if (layout != null)
			{
				propList.AddRange(
					layout.Values
					      .Where(v => v.UniqueID != null)
					      .Where(v => !uniqueIDs.Contains(v.UniqueID))
					      .Select(
						      v =>
						      {
							      uniqueIDs.Add(v.UniqueID);
							      return new TextTemplate {Name = v.UniqueID, Value = v.Value};
						      }));

				// Die Werte, welche Defaults und/oder Formeln haben, müssen ebenfalls zur Verfügung gestellt werden.

				Scripting.HighLevel.LayoutScriptingController sc = null;
				// Formula items are evaluated against this variant, so a formula value only
				// appears when neither the variant nor the layout already stores that ID.
				propList.AddRange(
					layout.Configuration.GetAllItems(LayoutElementVisibility.All)
					      .Where(
						      v =>
						      (v.DefaultValue != null || v.HasFormula)
						      && v.UniqueID != null
						      && !uniqueIDs.Contains(v.UniqueID))
					      .Select(
						      v =>
						      {
							      uniqueIDs.Add(v.UniqueID);
							      // A formula takes precedence over a default value when an item
							      // has both.
							      if (v.HasFormula)
							      {
								      // The scripting controller is created lazily, at most once,
								      // and only when some item actually has a formula.
								      sc ??= new Scripting.HighLevel.LayoutScriptingController(layout, variant, null);

								      return new TextTemplate
								      {
									      Name = v.UniqueID,
									      Value = sc.EvaluateFormula(v.Formula, layout.Configuration.ConfigurationFilePath.FullName)
								      };
							      }

							      if (v.DefaultValue != null)
							      {
								      return new TextTemplate
								      {
									      Name = v.UniqueID,
									      Value = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(v.DefaultValue, null, CultureInfo.InvariantCulture)
								      };
							      }

							      throw new ZpRuntimeBusinessLogicException();
						      }));
				// sc stays null when no formula was evaluated, so CheckDispose is called here on a
				// possibly null reference.
				sc.CheckDispose();
			}

			return propList;
		}

		public static FileInfo GetPreviewLargeImageFilePath(this LayoutVariant variant)
		{
			if (variant == null)
			{
				return null;
			}

			// Takes the first file matching "preview.*" regardless of extension; returns null when
			// none exists.
			return variant.BaseFolderPath.SafeGetFiles("preview.*").FirstOrDefault();
		}

		/// <summary>
		/// Same rule as CanNormalUserEdit, but throws with the variant folder in the message
		/// instead of returning false.
		/// </summary>
		public static void CheckThrowCanNormalUserEdit(this LayoutVariant variant, Layout layout)
		{
			if (variant == null)
			{
				throw new ArgumentNullException(nameof(variant));
			}

			if (layout == null)
			{
				throw new ArgumentNullException(nameof(layout));
			}

			if (!variant.CanNormalUserEdit(layout))
			{
				throw new ZpRuntimeBusinessLogicException($"Variante „{variant.BaseFolderPath}“ kann nicht bearbeitet werden.");
			}
		}

		/// <summary>
		///     Nach Auswahl der gewünschten Variante kann diese mit deren Elementen noch verändert werden
		///     (wenn folgende Bedingungen erfüllt sind):
		///     - Für Standardvarianten, und zwar sowohl für
		///     - für globale Varianten als auch für alle
		///     - projektspezifischen (sofern projektspezifische Standard-Variante verwendet wird).
		///     - Automatisch erzeugte Varianten , sowohl für globale Layouts als auch für auf Projektebene zugewiesene Layouts.
		///     - Für Benutzerdefinierte Varianten in benutzerdefinierten Layouts.
		///     - Für Reine Projektlayouts, in denen der Benutzer ebenfalls Varianten anlegen kann.
		/// </summary>
		/// <param name="variant">Variante.</param>
		/// <param name="layout">Layout.</param>
		/// <returns>
		///     True, wenn nicht schreibgeschützt.
		/// </returns>
		public static bool CanNormalUserEdit(this LayoutVariant variant, Layout layout)
		{
			if (variant == null)
			{
				throw new ArgumentNullException(nameof(variant));
			}

			if (layout == null)
			{
				throw new ArgumentNullException(nameof(layout));
			}

			// Automatic variants are editable in every scope, so this check must stay ahead of the
			// scope switch.
			if (variant.IsAutomatic)
			{
				// Auto immer editierbar.
				return true;
			}

			switch (variant.Scope)
			{
				case FolderScope.Global:
				{
					// normale globale Variante kann nicht editiert werden.
					// Nur "PreviewAutomatic" ist editierbar, aber das ist schon durch die Prüfung oben erledigt.
					return false;
				}

				case FolderScope.Layout:
				{
					// A layout-scoped variant is editable only when its layout belongs to a user
					// or a project.
					switch (layout.Scope)
					{
						case FolderScope.Global:
						case FolderScope.Layout:
						{
							return false;
						}

						case FolderScope.User:
						case FolderScope.Project: return true;

						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				case FolderScope.User:
				case FolderScope.Project: return true;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
