// The project's own marker of properties shown for inspection, with their title and order; it holds what the article's properties declare.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc
{
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class InspectableAttribute : Attribute
	{
		public InspectableAttribute(string title, InspectionKind kind, int order = 0, bool finalTemplateProject = false)
		{
			Title = title;
			Kind = kind;
			Order = order;
			FinalTemplateProject = finalTemplateProject;
		}

		public string Title { get; }

		public InspectionKind Kind { get; }

		public int Order { get; }

		public bool FinalTemplateProject { get; }
	}
}
