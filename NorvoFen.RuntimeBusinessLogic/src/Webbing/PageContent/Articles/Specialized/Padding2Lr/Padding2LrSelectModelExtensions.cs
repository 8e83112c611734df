/*
 * Helpers for a model with left and right padding values, normalizing each one through
 * Padding4SelectHelper.Normalize.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Lr
{
	public static class Padding2LrSelectModelExtensions
	{
		public static bool IsEmpty(this Padding2LrSelectModel model)
		{
			// Only a null model counts as empty. A model with blank paddings does not.
			if (model == null)
			{
				return true;
			}
			return false;
		}


		public static bool IsAllSame(this Padding2LrSelectModel model)
		{
			if (model == null)
			{
				return true;
			}

			// Normalizes the model in place before comparing, so callers see the normalized values
			// afterwards.
			TrimAll(model);

			return model.PaddingLeft == model.PaddingRight;
		}


		public static Padding2LrSelectModel TrimAll(this Padding2LrSelectModel model)
		{
			if (model != null)
			{
				model.PaddingLeft = Padding4.Padding4SelectHelper.Normalize(model.PaddingLeft);
				model.PaddingRight = Padding4.Padding4SelectHelper.Normalize(model.PaddingRight);
			}
			return model;
		}


		public static string MakeSingle(this Padding2LrSelectModel model)
		{
			if (model == null)
			{
				return string.Empty;
			}

			string padLeft = Padding4.Padding4SelectHelper.Normalize(model.PaddingLeft);
			string padRight = Padding4.Padding4SelectHelper.Normalize(model.PaddingRight);

			// Right comes before left, joined by one space. The trim removes that space when
			// either normalized side is empty, leaving only the other value. The model itself is
			// not changed.
			string val = padRight + " " + padLeft;

			return val.Trim();
		}
	}
}
