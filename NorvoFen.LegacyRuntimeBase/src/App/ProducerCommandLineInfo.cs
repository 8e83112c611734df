using System;

namespace NorvoFen.LegacyRuntimeBase.App
{
	/// <summary>
	/// The legacy host's view of the process command line: the user interface language that a
	/// "language=xx" switch (-, --, /) asks for, as 015's ProducerCommandLineInfo reads it.
	/// </summary>
	public sealed class ProducerCommandLineInfo
	{
		private static readonly Lazy<ProducerCommandLineInfo> CurrentInstance = new Lazy<ProducerCommandLineInfo>(() => new ProducerCommandLineInfo(Environment.GetCommandLineArgs()));

		private ProducerCommandLineInfo(string[] args)
		{
			foreach (var arg in args)
			{
				var param = arg.TrimStart('-', '/').Trim('"');
				var separator = param.IndexOf('=');
				if (param.Length < arg.Length && separator > 0 &&
					string.Equals(param.Substring(0, separator), "language", StringComparison.OrdinalIgnoreCase))
				{
					var value = param.Substring(separator + 1).Trim('"').ToLowerInvariant();
					// Keeps the first two characters, so en-US gives en.
					Language2 = value.Length > 2 ? value.Substring(0, 2) : value;
				}
				else if (param.Length < arg.Length && string.Equals(param, "portable", StringComparison.OrdinalIgnoreCase))
				{
					IsPortable = true;
				}
			}
		}

		public static ProducerCommandLineInfo Current
		{
			get { return CurrentInstance.Value; }
		}

		/// <summary>
		/// The language with two characters, like "en" or "de", or null.
		/// </summary>
		public string Language2 { get; private set; }

		/// <summary>
		/// Started with the -portable switch (a run from a removable drive).
		/// </summary>
		public bool IsPortable { get; private set; }
	}
}
