/*
 * State shared by navigation conversion: the loaded zptpl file, the partials folder, the nesting
 * Level, and lists of grid and item template names already processed. CloneAsChild builds a
 * context one level deeper that reuses the same file and the same list instances. Names recorded
 * through a child are therefore visible to its parent and siblings.
 */
using System.Collections.Generic;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion.Navigation
{
	internal static class NavigationConverterContextExtensions {
		public static NavigationConverterContext CloneAsChild(this NavigationConverterContext other) {
			return new NavigationConverterContext {
				Level = other.Level + 1,
				PartialsFolderPath =other.PartialsFolderPath,
				ProcessedGridTemplateNames= other.ProcessedGridTemplateNames,
				ProcessedItemTemplateNames= other.ProcessedItemTemplateNames,
				ZptplFile = other.ZptplFile
			};
		}
	}
	
	internal class NavigationConverterContext {
		public ZptplFile ZptplFile { get; set; }

		public List<string> ProcessedGridTemplateNames {
			get {
				return _processedGridTemplateNames;
			}
			set {
				_processedGridTemplateNames = value;
			}
		}

		public List<string> ProcessedItemTemplateNames {
			get {
				return _processedItemTemplateNames;
			}
			set {
				_processedItemTemplateNames = value;
			}
		}

		/// <summary>
		/// A fresh context starts with empty lists. CloneAsChild replaces them with the parent's
		/// instances instead of copies.
		/// </summary>
		private List<string> _processedGridTemplateNames = new List<string>();
		private List<string> _processedItemTemplateNames = new List<string>();

		public string PartialsFolderPath { get; set; }
		public int Level { get; set; }
	}
}
