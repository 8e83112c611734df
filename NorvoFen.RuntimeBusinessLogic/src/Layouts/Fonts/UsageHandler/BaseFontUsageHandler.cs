/*
 * Base for the per-element font usage handlers. It gates work through Enabled and records each
 * usage as a FontUsage of kind, element ID and family in a lazily created
 * ActuallyUsedFontsController.
 */
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Collections.Generic;
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.UsageHandler
{
	public abstract class BaseFontUsageHandler
	{
		/// <summary>
		/// Static, so turning it off disables every handler of every project in the process.
		/// </summary>
		public static bool GloballyEnabled { get; set; } = true;

		[JsonIgnore]
		protected WebProject Project { get; }

		protected BaseFontUsageHandler(WebProject project)
		{
			Project = project;
		}

		/// <summary>
		/// Matches on both kind and ID because IDs of different kinds can coincide; Project and
		/// Layout entries both use ID 0.
		/// </summary>
		protected void RemoveAll(FontUsageKind kind, int id)
		{
			actuallyUsedFontsController.RemoveAllFonts(font => font.Kind == kind && font.UsingElementID == id, true);
		}

		protected void AddAll(FontUsageKind kind, int id, IEnumerable<string> add)
		{
			add.ForEach(a => actuallyUsedFontsController.AddFont(new FontUsage { Family = a, Kind = kind, UsingElementID = id }, true));
		}

		protected bool Enabled
		{
			get
			{
				if (GloballyEnabled == false)
				{
					return false;
				}
				// Requires a layout whose configuration allows web fonts; a project without a
				// layout counts as disabled.
				var layout = Project.GetLayout(false);
				return layout?.Configuration?.CanWebFonts == true;
			}
		}

		private ActuallyUsedFontsController _actuallyUsedFontsController;

		private ActuallyUsedFontsController actuallyUsedFontsController => _actuallyUsedFontsController ??= new ActuallyUsedFontsController(Project);
	}
}
