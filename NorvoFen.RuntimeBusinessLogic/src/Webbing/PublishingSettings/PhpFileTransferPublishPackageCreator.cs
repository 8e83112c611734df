/*
 * Builds the server files for the PHP file transfer on the user's desktop. It empties a fixed
 * folder, copies the boilerplate server files into it, rewrites the API key line in
 * config.inc.php, and writes an instructions text file next to that folder. Create returns the
 * parent folder, which holds both the server files and the instructions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using System.Linq;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings
{
	public sealed class PhpFileTransferPublishPackageCreator
	{
		private readonly string _apiKey;
		private readonly IGlobalFolderEnvironment _environment;


		public PhpFileTransferPublishPackageCreator(string apiKey, IGlobalFolderEnvironment environment)
		{
			this._apiKey = apiKey;
			this._environment = environment;
		}


		public ZlpDirectoryInfo Create()
		{
			var boilerplate = this._environment.FolderStorageManager.BoilerplatePhpFileTransferServerFilesFolder;
			// The folder path is Desktop\Dateien für Webserver\_zppft; CheckCreate creates it if
			// it is absent.
			var destinationDir = ZlpDirectoryInfo.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
				.CombineDirectory("Dateien für Webserver")
				.CombineDirectory("_zppft")
				.CheckCreate();

			// Clearing first removes files left by an earlier run, so only the current boilerplate
			// and key remain.
			destinationDir.SafeDeleteContents();

			ProducerFileHelper.CopyFolderTree(boilerplate, destinationDir);

			var configFile = destinationDir.CombineFile("config.inc.php");
			var beforeLines = configFile.ReadAllLines(Encoding.UTF8);
			var afterLines = fillApiKey(beforeLines);
			// The lines are rejoined with Environment.NewLine, so the file's original line endings
			// are not kept.
			configFile.WriteAllText(string.Join(Environment.NewLine, afterLines), Encoding.UTF8);

			var instructionsFile = destinationDir.Parent.CombineFile("Anleitung.txt");
			instructionsFile.WriteAllText(PublishResources.PhpFileTransferInstructions);
			return destinationDir.Parent;
		}

		string[] fillApiKey(IEnumerable<string> before)
		{
			var after = new List<string>();

			foreach (var line in before)
			{
				// Any line containing ZPP_API_KEY, in any letter case, is replaced whole,
				// including comment lines that mention it.
				if (line.ContainsNoCase("ZPP_API_KEY"))
				{
					var processed = processLine(line);
					after.Add(processed);
				}
				else
				{
					after.Add(line);
				}
			}

			return after.ToArray();
		}

		string processLine(string line)
		{
			// The key is inserted verbatim; key abc123 gives define('ZPP_API_KEY', 'abc123');.
			var after = string.Format(@"define('ZPP_API_KEY', '{0}');", this._apiKey);
			return after;
		}
	}
}
