/*
 * Immutable COM-visible value holding a formula's nesting depth; a default instance has level 0.
 */
using System.Runtime.InteropServices;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting
{
	[ComVisible(true)]
	public struct LayoutScriptContext
	{
		private readonly int _level;

		public LayoutScriptContext(int level)
		{
			_level = level;
		}

		public int Level
		{
			get { return _level; }
		}
	}
}
