/*
 * Pairs a command line with an optional title, falling back to a shortened command line when no
 * title is given.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects {
	public sealed class UserTool {
		readonly string _title;
		readonly string _commandLine;

		public UserTool(string commandLine) {
			_commandLine = commandLine;
		}

		public UserTool(string title, string commandLine) {
			_title = title;
			_commandLine = commandLine;
		}

		public string Title {
			get {
				if (string.IsNullOrEmpty(_title)) {
					if (string.IsNullOrEmpty(_commandLine))
						return string.Empty;

					// A 120-character command line with no title shows its first 96 characters
					// plus "...", 99 characters in all.
					const int maxWidth = 96;
					if (_commandLine.Length <= maxWidth)
						return _commandLine;
					return _commandLine.Substring(0, maxWidth) + "...";
				}
				return _title;
			}
		}

		public string CommandLine {
			get { return _commandLine; }
		}
	}
}
