/*
 * Parses default settings text. MakeDefaultLines splits raw text into non-empty lines, and
 * MakeDefaults turns each line of the form name:=value into a StyleDefault.
 */
using System;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
	internal class StyleDefaultHelper
	{
		#region Public Methods

		/// <summary>
		/// Only the whole text is trimmed; individual lines keep their spaces, which MakeDefaults
		/// trims later.
		/// </summary>
		public static string[] MakeDefaultLines(string raw)
		{
			return ConvertHelper.ToString(raw, String.Empty).Trim().Split(
				new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		}

		public static StyleDefault[] MakeDefaults(string[] rawTools)
		{
			var styleDefaults = new List<StyleDefault>();

			if (rawTools.Length > 0)
			{
				foreach (string t in rawTools)
				{
					if (string.IsNullOrEmpty(t) || string.IsNullOrEmpty(t.Trim()))
						continue;

					var values = t.Split(new[] { ":=" }, StringSplitOptions.RemoveEmptyEntries);
					// A line without ':=' or with an empty side, such as 'a:=', becomes a
					// single-argument StyleDefault of the whole trimmed line. A line like
					// 'a:=b:=c' keeps a and b and drops c.
					styleDefaults.Add(values.Length <= 1 ? new StyleDefault(t.Trim()) : new StyleDefault(values[0].Trim(), values[1].Trim()));
				}
			}

			return styleDefaults.ToArray();
		}

		#endregion
	}
}
