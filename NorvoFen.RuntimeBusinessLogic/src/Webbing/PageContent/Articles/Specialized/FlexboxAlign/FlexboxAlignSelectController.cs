/*
 * Moves a single alignment string between a model and an article's value dictionary under a field
 * name the caller picks, and builds a model from style defaults. Reading gives an empty string for
 * a missing or null value. Writing first trims the model. PutModel overwrites the key, while
 * MergeModel adds the key only when it is absent and skips empty models.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.FlexboxAlign
{
	public static class FlexboxAlignSelectController
	{
		public static FlexboxAlignSelectModel GetModel(CommonInterfaces.StringObjectDictionary values, string fieldName)
		{
			if (values == null)
			{
				return null;
			}

			FlexboxAlignSelectModel result = new FlexboxAlignSelectModel
			{
				Alignment = ConvertHelper.ToString(values[fieldName ?? ""]) ?? string.Empty
			};

			return result;
		}


		public static FlexboxAlignSelectModel GetDefaults(IEnumerable<Layouts.Styles.Definitions.StyleDefault> defaults)
		{
			var defaultsArray = defaults?.ToArray();
			FlexboxAlignSelectModel result = new FlexboxAlignSelectModel
			{
				Alignment = ConvertHelper.ToString(defaultsArray?.GetDefault("alignment"))
			};
			return result;
		}


		public static void DeleteModel(CommonInterfaces.StringObjectDictionary values, string fieldName)
		{
			// The keys are copied into a list before any removal, so the dictionary is not changed
			// while it is being enumerated. Every key equal to the field name, ignoring case, is
			// removed.
			values.Select(pair => pair.Key).Where(key => key.EqualsNoCase(fieldName)).ToList().ForEach(key => values.Remove(key));
		}


		public static void MergeModel(CommonInterfaces.StringObjectDictionary values, string fieldName, FlexboxAlignSelectModel model)
		{
			// Empty means a null model or an empty Alignment, so such a model never touches the
			// dictionary.
			if (model.IsEmpty())
			{
				return;
			}
			doPutModel(values, fieldName, model, true);
		}


		public static void PutModel(CommonInterfaces.StringObjectDictionary values, string fieldName, FlexboxAlignSelectModel model)
		{
			doPutModel(values, fieldName, model, false);
		}


		private static void doPutModel(CommonInterfaces.StringObjectDictionary values, string fieldName, FlexboxAlignSelectModel model, bool onlyIfNonExisting)
		{
			// Trims the caller's model in place, so the caller sees the trimmed value afterwards.
			// A null model writes a null value.
			model?.TrimAll();
			assignValue(values, fieldName, model?.Alignment, onlyIfNonExisting);
		}

		
		private static void assignValue(CommonInterfaces.StringObjectDictionary values, string key, string value, bool onlyIfNonExisting)
		{
			if (onlyIfNonExisting)
			{
				if (key != null && values != null)
				{
					values.TryAdd(key, value);
				}
			}
			else
			{
				if (values != null && key != null)
				{
					values[key] = value;
				}
			}
		}
	}
}
