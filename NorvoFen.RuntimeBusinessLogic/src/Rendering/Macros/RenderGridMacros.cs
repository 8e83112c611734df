/*
 * Expands <zp:grid type="..."> ... </zp:grid> blocks in template text. Each block's self-closing
 * <zp:param name="..." value="..."/> tags are gathered into a dictionary, and the type string
 * selects a RenderGrid subclass. That grid is filled from the parameters, then rendered, and its
 * output replaces the whole block. An unknown grid type throws and ends the pass. Both patterns
 * use Singleline mode, so a block and its parameters may span several lines.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Template.Core;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
	public class RenderGridMacros : RenderMacrosBase
	{
		/// <summary>
		/// Regular expression used for search.
		/// </summary>
		private readonly Regex _rx = new Regex(@"<zp:grid\s+type\s*=\s*""([\w_ ]+)""\s*>\s*([^<]+)\s*(.*?)</zp:grid>", RegexOptions.Singleline);
		/// <summary>
		/// Group 1 is the parameter name (word characters, underscore, hyphen) and group 2 its
		/// non-empty value in double quotes. Only the self-closing form with name before value
		/// matches.
		/// </summary>
		private readonly Regex _rxParams = new Regex(@"<zp:param\s+name\s*=\s*""([\w_-]+)""\s+value\s*=\s*""([^""]+)""\s*/>", RegexOptions.Singleline);
		private readonly IRuntimeBusinessLogicHost _host;

		public RenderGridMacros(
			IRuntimeBusinessLogicHost host,
			RenderDispatcher dispatcher,
			RenderingContext context,
			IRenderingInputOutputContexts inputOutputContexts)
			: base(dispatcher, context, inputOutputContexts)
		{
			_host = host;
		}

		/// <summary>
		/// Replaces the input string to process the NorvoFen Templatizor
		/// tags.
		/// </summary>
		/// <param name="textToProcess">
		/// the input text
		/// </param>
		/// <returns>
		/// the text which has been processed
		/// </returns>
		protected override string DoProcess(string textToProcess)
		{
			// Text without the opening tag skips the stop check and the regex entirely.
			if (textToProcess.Contains("<zp:grid"))
			{
				Engine.Gui.CheckAsyncStopProcessing();

				// In _rx, group 1 is the type and group 2 needs at least one character other than
				// '<' after the opening tag. Group 3 runs lazily to the first </zp:grid>, so an
				// inner grid inside a block would end the outer match at the inner closing tag.
				MatchCollection matchesGrid = _rx.Matches(textToProcess);

				foreach (Match mGrid in matchesGrid)
				{
					List<Group> matchGroupsGrid = ProducerStringHelper.GetEffectiveMatchGroups(mGrid);

					StringStringDictionary pars = new StringStringDictionary();

					// Only group 3 is searched for parameter tags. Text in group 2 is matched but
					// not used.
					string content = matchGroupsGrid[3].Value;

					MatchCollection matchesParams = _rxParams.Matches(content);
					foreach (Match mParam in matchesParams)
					{
						List<Group> matchGroupsParam = ProducerStringHelper.GetEffectiveMatchGroups(mParam);
						string parName = matchGroupsParam[1].Value;
						string parValue = matchGroupsParam[2].Value;

						// Indexer assignment means a repeated parameter name keeps its last value.
						pars[parName] = parValue;
					}

					string typeStringRaw = matchGroupsGrid[1].Value;
					// The raw type text, for example "menu" or "toc", is mapped to a GridType by
					// TemplateHelper.
					GridType gridType = TemplateHelper.GetHtmlGridDefinitionGridTypeByString(typeStringRaw);

					RenderGrid rgb;

					switch (gridType)
					{
						case GridType.Menu:
							rgb = new RenderMenuGrid(_host, Dispatcher, Context, InputOutputContexts);
							break;
						case GridType.TopMenuItem:
							rgb = new RenderTopMenuItem(_host, Dispatcher, Context, InputOutputContexts);
							break;
						case GridType.XMenu:
							rgb = new RenderXMenuGrid(_host, Dispatcher, Context, InputOutputContexts);
							break;
						case GridType.Path:
							rgb = new RenderPathGrid(_host, Dispatcher, Context, InputOutputContexts);
							break;
						case GridType.Area:
							// The area grid alone receives the parameters when it is built,
							// through a factory. Every grid, this one included, still gets
							// FillFromParameters below.
							rgb = RenderAreaGrid.Construct(_host, Dispatcher, Context, InputOutputContexts, pars);
							break;
						case GridType.WebArticleOverview:
							rgb = new RenderWebArticleOverviewGrid(_host, Dispatcher, Context, InputOutputContexts);
							break;
						case GridType.Toc:
							rgb = new RenderTocGrid(_host, Dispatcher, Context, InputOutputContexts);
							break;
						default:
							// Any GridType not listed in this switch aborts the whole pass, so one
							// bad block stops the remaining blocks from rendering.
							throw new Exception(string.Format("Unknown HTML grid definition: '{0}'.", typeStringRaw));
					}

					if (Log != null)
					{
						// The log line describes the parameter dictionary under the label
						// "grid-template".
						Log.Log(LogLevel.Info,
							string.Format(Resources.Str_RenderGridMacros_GridTemplate,
							CollectionHelper.GetDictionaryString(pars, "grid-template")));
					}

					rgb.FillFromParameters(pars);

					string replaceString = rgb.Render();

					// Every occurrence of the block text is replaced, so identical blocks are
					// rendered once and their later matches change nothing.
					textToProcess = textToProcess.Replace(mGrid.Value, replaceString);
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
