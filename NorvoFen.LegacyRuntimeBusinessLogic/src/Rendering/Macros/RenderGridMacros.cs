/*
 * Replaces each zp:grid block in the text with HTML produced by a grid renderer chosen by the
 * block's type attribute. For each block, DoProcess collects the zp:param tags into a string
 * dictionary and maps the type text to a GridType. It then creates the matching RenderGrid
 * subclass with the shared host, dispatcher and contexts, fills it from the parameters and renders
 * it. The rendered HTML takes the place of the whole block, tags included. An unrecognised grid
 * type throws and ends processing of the whole text.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    using System;
    using System.Text.RegularExpressions;
    using CommonInterfaces;
    using LegacyRuntimeBase.Logging;
    using LegacyRuntimeBase.Sys;
    using LegacyRuntimeBusinessLogic.AppHost;
    using LegacyRuntimeBusinessLogic.Rendering.Contexts;
    using LegacyRuntimeBusinessLogic.Rendering.Core;
    using LegacyRuntimeBusinessLogic.Rendering.Grids;
    using LegacyRuntimeBusinessLogic.Template.Core;
    using LegacyRuntimeBusinessLogic.Template.Core.Entities;

    public class RenderGridMacros : RenderMacrosBase
    {
        #region Fields

        private readonly IRuntimeBusinessLogicHost _host;

        /// <summary>
        /// Group 1 is the type (word characters, underscores and spaces), group 2 the text between
        /// the opening tag and the first '&lt;', and group 3 everything up to the nearest closing
        /// tag. Singleline lets the lazy .*? cross line breaks, so it stops at the first closing
        /// tag after the opening tag. Group 2 needs at least one character other than '&lt;', so a
        /// body that starts with '&lt;' matches only if whitespace comes first, because \s* can
        /// hand that whitespace back to group 2.
        /// </summary>
        private readonly Regex _rx = new Regex(
            "<zp:grid\\s+type\\s*=\\s*\"([\\w_ ]+)\"\\s*>\\s*([^<]+)\\s*(.*?)</zp:grid>",
            RegexOptions.Singleline);

        /// <summary>
        /// Matches one self-closing parameter tag whose name comes before its value; &lt;zp:param
        /// name="grid-template" value="menu.html"/&gt; gives "grid-template" and "menu.html". The
        /// value must be non-empty and free of double quotes, and a tag with value written before
        /// name does not match.
        /// </summary>
        private readonly Regex _rxParams = new Regex(
            "<zp:param\\s+name\\s*=\\s*\"([\\w_-]+)\"\\s+value\\s*=\\s*\"([^\"]+)\"\\s*/>",
            RegexOptions.Singleline);

        #endregion

        #region Constructors

        public RenderGridMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher,
            RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        protected override string DoProcess(string textToProcess)
        {
            // Text without an opening grid tag is returned as it is, without running the stop
            // check or the regex.
            if (textToProcess.Contains("<zp:grid"))
            {
                // Check if the user has requested to stop the thread.
                Engine.Gui.CheckAsyncStopProcessing();

                MatchCollection rxResultGrid = this._rx.Matches(textToProcess);

                foreach (Match rxMatch in rxResultGrid)
                {
                    // the individual match group values from this last match
                    var rxMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(rxMatch);

                    // all parameters as dictionary
                    var htmlArguments = new StringStringDictionary();
                    // Parameters are searched only in group 3, the part of the body after its
                    // leading text.
                    string strParameters = rxMatchGroups[3].Value;
                    MatchCollection mcParams = _rxParams.Matches(strParameters);
                    foreach (Match parameter in mcParams)
                    {
                        var parameterGroups = ProducerStringHelper.GetEffectiveMatchGroups(parameter);
                        string argName = parameterGroups[1].Value;
                        string argValue = parameterGroups[2].Value;

                        // Each parameter is stored under its name; the same dictionary goes both
                        // to the Area factory and to FillFromParameters.
                        htmlArguments[argName] = argValue;
                    }

                    string gridType = rxMatchGroups[1].Value;

                    // Calculate grid renderer object.
                    var parsedGridType =
                        TemplateHelper.GetHtmlGridDefinitionGridTypeByString(gridType);
                    RenderGrid renderGrid;
                    // Each listed GridType gets its own renderer. Area alone is built through a
                    // factory that receives the arguments up front, and any value not listed here
                    // throws with the original type text in the message.
                    switch (parsedGridType)
                    {
                        case GridType.Menu:
                            renderGrid = new RenderMenuGrid(_host, this.Dispatcher, this.Context, this.InputOutputContexts);
                            break;

                        case GridType.TopMenuItem:
                            renderGrid = new RenderTopMenuItem(_host, this.Dispatcher, this.Context, this.InputOutputContexts);
                            break;

                        case GridType.XMenu:
                            renderGrid = new RenderXMenuGrid(_host, this.Dispatcher, this.Context, this.InputOutputContexts);
                            break;

                        case GridType.Path:
                            renderGrid = new RenderPathGrid(_host, this.Dispatcher, this.Context, this.InputOutputContexts);
                            break;

                        case GridType.Area:
                            renderGrid = RenderAreaGrid.Construct(_host, this.Dispatcher, this.Context, this.InputOutputContexts, htmlArguments);
                            break;

                        case GridType.WebArticleOverview:
                            renderGrid = new RenderWebArticleOverviewGrid(_host, this.Dispatcher, this.Context, this.InputOutputContexts);
                            break;

                        case GridType.Toc:
                            renderGrid = new RenderTocGrid(_host, this.Dispatcher, this.Context, this.InputOutputContexts);
                            break;

                        default:
                            throw new Exception(string.Format("Unknown HTML grid definition: '{0}'.", gridType));
                    }

                    // When a log is attached, writes at Summary level the text that
                    // CollectionHelper builds from the arguments for the grid-template key.
                    if (Log != null)
                    {
                        Log.Log(LogLevel.Summary, String.Format(Properties.Resources.Str_RenderGridMacros_GridTemplate, CollectionHelper.GetDictionaryString(htmlArguments, "grid-template")));
                    }
                    // Parameters must be applied before Render. Every identical block is then
                    // replaced by the same rendered HTML in one Replace call.
                    renderGrid.FillFromParameters(htmlArguments);
                    string renderedGrid = renderGrid.Render();
                    textToProcess = textToProcess.Replace(rxMatch.Value, renderedGrid);
                }
                return textToProcess;
            }

            return textToProcess;
        }

        /// <summary>
        /// Nothing to prepare; both regexes are created together with the instance.
        /// </summary>
        protected override void DoInitialize()
        {
        }
    }
}
