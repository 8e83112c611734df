/*
 * Extension helpers for the alignment model that treat null as empty and normalize by trimming in
 * place.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.FlexboxAlign
{
	public static class FlexboxAlignSelectModelExtensions
	{
		public static bool IsEmpty(this FlexboxAlignSelectModel model)
		{
			// An alignment made only of whitespace counts as non-empty here, because it is not
			// trimmed first.
			return model == null || string.IsNullOrEmpty(model.Alignment);
		}
		
		
		public static FlexboxAlignSelectModel TrimAll(this FlexboxAlignSelectModel model)
		{
			if (model != null)
			{
				model.Alignment = model.Alignment?.Trim() ?? string.Empty;
			}
			return model;
		}
		
		
		public static FlexboxAlignSelectModel Clone(this FlexboxAlignSelectModel model)
		{
			if (model == null)
			{
				return null;
			}
			var result = new FlexboxAlignSelectModel
			{
				Alignment = model.Alignment
			};
			return result;
		}
		
		
		public static bool IsEqualTo(this FlexboxAlignSelectModel model, FlexboxAlignSelectModel other)
		{
			if (model == null && other == null)
			{
				return true;
			}
			if (model == null || other == null)
			{
				return false;
			}
			// Both models are trimmed in place before the comparison, so a null Alignment and an
			// empty one compare equal, and both arguments stay changed afterwards.
			model.TrimAll();
			other.TrimAll();
			return (model.Alignment == other.Alignment);
		}
	}
}
