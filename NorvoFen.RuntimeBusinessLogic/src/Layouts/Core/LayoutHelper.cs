/*
 * Small helpers for layout lists, header detection and license-level text.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

internal static class LayoutHelper
{
	/// <summary>
	/// Sets is already lic-checked
	/// </summary>
	internal static IEnumerable<Layout> MarkIfSelectable(IList<Layout>? layouts)
	{
		if (layouts != null)
		{
			var dangerousLayouts = new List<Layout>(layouts);
			var normalLayouts = new List<Layout>();
			var protectedLayouts = new List<Layout>();
			foreach (var layout in dangerousLayouts)
			{
				LayoutConfiguration configuration;
				try
				{
					configuration = layout.Configuration;
				}
				catch (Exception e)
				{
					// A layout whose configuration fails to load is logged and left out of the
					// result.
					LogAndTraceHelper.LogWarn(e, "Überspringe Layout '" + layout.BaseFolderPath.FullName + "', weil die Layout-Konfiguration nicht geladen werden konnte.");
					continue;
				}

				if (configuration.IsProtected)
				{
					configuration.IsSelectable = false;
					protectedLayouts.Add(layout);
				}
				else
				{
					configuration.IsSelectable = true;
					normalLayouts.Add(layout);
				}
			}

			// Protected layouts are sorted by ordinal name and appended after the normal ones,
			// which keep their input order. Every returned layout ends with IsSelectable set to
			// true.
			protectedLayouts.Sort();

			foreach (var pr in protectedLayouts)
			{
				pr.Configuration.IsSelectable = true;
			}

			var allLayouts = new List<Layout>();
			allLayouts.AddRange(normalLayouts);
			allLayouts.AddRange(protectedLayouts);

			return allLayouts.ToArray();
		}
		return Array.Empty<Layout>();
	}


	/// <summary>
	/// Returns false unless the project has a settings layout marked as defined and the loaded
	/// layout's configuration reports a header.
	/// </summary>
	public static bool HasHeader(WebProject? project)
	{
		if (project != null)
		{
			var settingsLayout = project.SettingsLayout;
			if (settingsLayout != null)
			{
				if (settingsLayout.IsLayoutDefined)
				{
					return project.GetLayout(false)?.Configuration?.HasHeader ?? false;
				}
			}
		}
		return false;
	}


	public static string GetMinLic(MinimumLayoutLicense minLic)
	{
		// Level0 maps to an empty string, Level1 to "1" and Level2 to "2". Any other value throws.
		return minLic switch
		{
			MinimumLayoutLicense.Level0 => string.Empty,
			MinimumLayoutLicense.Level1 => "1",
			MinimumLayoutLicense.Level2 => "2",
			_ => throw new ArgumentOutOfRangeException(nameof(minLic)),
		};
	}
}
