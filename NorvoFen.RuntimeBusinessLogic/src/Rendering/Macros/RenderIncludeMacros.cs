/*
 * Expands #include(file, "path") macros. Each one is replaced by the text of the named file after
 * a new RenderDispatcher has processed it. The only accepted type is "file"; any other type
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
	public class RenderIncludeMacros : RenderMacrosBase
	{
		/// <summary>
		/// Group 1 is the unquoted type and group 2 the double-quoted path: #include(file,
		/// "parts/head.html") gives "file" and "parts/head.html".
		/// </summary>
		private const string SearchPattern = @"#include\(\s*([^\s,]+)\s*,\s*""([^""]+)""\s*\)";

		private readonly IRuntimeBusinessLogicHost _host;
		private readonly Regex _rx = new Regex(SearchPattern);

		public RenderIncludeMacros(
			IRuntimeBusinessLogicHost host,
			RenderDispatcher dispatcher,
			RenderingContext context,
			IRenderingInputOutputContexts inputOutputContexts)
			: base(dispatcher, context, inputOutputContexts)
		{
			_host = host;
		}

		protected override string DoProcess(string textToProcess)
		{
			if (textToProcess.Contains("#include("))
			{
				Engine.Gui.CheckAsyncStopProcessing();

				MatchCollection matches = _rx.Matches(textToProcess);

				foreach (Match m in matches)
				{
					List<Group> matchGroups = ProducerStringHelper.GetEffectiveMatchGroups(m);

					string type = matchGroups[1].Value;
					string fileName = matchGroups[2].Value;

					// The comparison is exact and case-sensitive, so "File" throws as well.
					if (type != "file")
					{
						throw new Exception(string.Format(Resources.RenderIncludeMacros_DoProcess_Type_was_expected_to_be__file__but_is___0___, type));
					}

					// The path from the macro is resolved by WebProject.CompletePaths before the
					// existence check.
					string completeFileName = WebProject.CompletePaths(fileName);

					string includeValue = null;
					// A missing file logs a warning when a log is set and leaves includeValue null
					// as it goes into the dispatcher.
					if (ZlpIOHelper.FileExists(completeFileName))
					{
						Encoding contentOrigEncoding;
						includeValue = UnicodeString.ReadTextFile(new ZlpFileInfo(completeFileName), out contentOrigEncoding);
					}
					else if (Log != null)
					{
						Log.LogWarning(string.Format(Resources.Str_RenderIncludeMacros_FileToIncludeDoesNotExists, completeFileName));
					}

					// includeValue is passed by ref, so the text inserted below is whatever the
					// dispatcher leaves in it.
					new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref includeValue);
					textToProcess = textToProcess.Replace(m.Value, includeValue);
				}
				return textToProcess;
			}
			return textToProcess;
		}

		protected override void DoInitialize()
		{
		}
	}
}
