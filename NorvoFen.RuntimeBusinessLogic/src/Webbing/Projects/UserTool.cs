/*
 * An external tool entry holding a command line and an optional title; the title falls back to a
 * shortened command line.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{
	public sealed class UserTool
	{
		#region Members
		private readonly String _title;
		private readonly String _commandLine;
		#endregion

		#region Constructor
		public UserTool(String commandLine)
		{
			_commandLine = commandLine;
		}

		public UserTool(String title, String commandLine)
		{
			_title = title;
			_commandLine = commandLine;
		}
		#endregion

		#region Properties
		public String Title
		{
			get
			{
				if (String.IsNullOrEmpty(_title))
				{
					if (String.IsNullOrEmpty(_commandLine))
						return String.Empty;
					// Long command lines are cut to 96 characters plus "...": for example, a
					// 100-character command line becomes its first 96 characters followed by
					// "...", 99 characters in all.
					if (_commandLine.Length <= 96)
						return _commandLine;
					return _commandLine.Substring(0, 96) + "...";
				}
				return _title;
			}
		}

		public String CommandLine
		{
			get { return _commandLine; }
		}
		#endregion
	}
}
