/*
 * Holds a fixed table of layout names and a static test of whether a web project uses one of them.
 * The test runs only on a non-widget project whose layout is defined and exists, then compares its
 * native layout name against each table entry.
 */
#region Using Directives

using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.PageHeadlineConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	/// <summary>
	/// Lists the layouts whose page headlines are converted; names are compared case-insensitively.
	/// </summary>
	internal sealed class HeadlineLookupInfo
	{
		/// <summary>
		/// Readonly fixes only the array reference; code holding it can still replace elements.
		/// Supporting another layout means adding an entry here.
		/// </summary>
		public static readonly HeadlineLookupInfo[] Infos =
			{
				new HeadlineLookupInfo("Boxes"),
				new HeadlineLookupInfo("Clean Style"),
				new HeadlineLookupInfo("Contemporary Responsive"),
				new HeadlineLookupInfo("Dokumentation"),
				new HeadlineLookupInfo("Dokumentation Responsive"),
				new HeadlineLookupInfo("Golf"),
				new HeadlineLookupInfo("Info"),
				new HeadlineLookupInfo("Kommunal"),
				new HeadlineLookupInfo("Magazin"),
				new HeadlineLookupInfo("Metro Responsive"),
				new HeadlineLookupInfo("Mobile"),
				new HeadlineLookupInfo("Modern Responsive"),
				new HeadlineLookupInfo("Outdoor"),
				new HeadlineLookupInfo("Panorama Responsive"),
				new HeadlineLookupInfo("Portfolio Responsive"),
				new HeadlineLookupInfo("Quartett Responsive"),
				new HeadlineLookupInfo("Simple Responsive"),
				new HeadlineLookupInfo("Smart Responsive"),
				new HeadlineLookupInfo("Spring"),
				new HeadlineLookupInfo("Square"),
				new HeadlineLookupInfo("Technical"),
				new HeadlineLookupInfo("Textile Responsive"),
				new HeadlineLookupInfo("Travel"),
				new HeadlineLookupInfo("Tweet")
			};

		/// <summary>
		/// A project qualifies only when it is not a widget project, has an existing layout, and
		/// its native layout name is in Infos.
		/// </summary>
		public static bool IsProcessableProject(WebProject project)
		{
			// Short-circuiting stops at a null project before any member access.
			// GetNativeLayoutName is reached only after the layout checks pass, and it is called
			// per entry until one matches; for example, "golf" matches "Golf".
			return
				project != null &&
				!project.IsWidgetWebProject &&
				project.SettingsLayout.IsLayoutDefined &&
				project.SettingsLayout.ExistsLayout &&
				Infos.Any(info => String.Equals(info.LayoutName, project.GetNativeLayoutName(), StringComparison.InvariantCultureIgnoreCase));
		}

		public HeadlineLookupInfo(string layoutName)
		{
			LayoutName = layoutName;
		}

		/// <summary>
		/// The private setter leaves the constructor as the only writer, so each entry's name is
		/// fixed.
		/// </summary>
		public string LayoutName { get; private set; }
	}
}
