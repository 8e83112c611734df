// The project's own marker of properties that may stand in placeholders; it holds what the article's properties declare.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc
{
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class PlaceHoldableAttribute : Attribute
	{
		public PlaceHoldableAttribute(PlaceHoldableKinds kinds)
		{
			Kinds = kinds;
		}

		public PlaceHoldableKinds Kinds { get; }
	}
}
