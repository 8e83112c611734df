/*
 * Expands grid macro tags in rendered text into generated markup. DoProcess finds each zp:grid
 * element, collects its nested zp:param name/value pairs into a dictionary, maps the type
 * attribute to a grid renderer and fills that renderer from the parameters. Output comes from the
 * engine's code cache when it has an entry. Otherwise the renderer produces the output, which is
 * stored in the cache before it replaces the tag text. An unknown grid type leaves the tag
 * unchanged and logs a warning.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{
  public class RenderGridMacros : RenderMacrosBase
  {
    /// <summary>
    /// Group 1 captures the type attribute, group 2 the text up to the next '&lt;', and group 3 the
    /// rest up to the first closing tag because of the lazy match; group 3 is then scanned for
    /// parameters.
    /// </summary>
    private readonly static Regex _rx = new Regex(@"<zp:grid\s+type\s*=\s*""([\w_ ]+)""\s*>\s*([^<]+)\s*(.*?)</zp:grid>",
      RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// A name may hold word characters and hyphens, and a value may hold anything but a double
    /// quote. The name attribute must come before the value attribute, or the tag is ignored.
    /// </summary>
    private readonly static Regex _rxParams = new Regex(@"<zp:param\s+name\s*=\s*""([\w_-]+)""\s+value\s*=\s*""([^""]+)""\s*/>",
      RegexOptions.Compiled | RegexOptions.Singleline);

    public RenderGridMacros(RenderDispatcher dispatcher, RenderingContext context)
      : base(dispatcher, context)
    { }

    #region Overridden base methods

    protected override string DoProcess(string textToProcess)
    {
      // This plain substring check skips all regex work when the text has no grid tag.
      if (textToProcess.Contains("<zp:grid"))
      {
        Engine.Gui.CheckAsyncStopProcessing();

        // Matches are taken from the text as it was before any replacement. Replace swaps every
        // occurrence of the same tag text, so a later identical tag finds nothing left to replace.
        MatchCollection matches = _rx.Matches(textToProcess);
        foreach (Match match in matches)
        {
          List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(match);

          StringStringDictionary parameters = new StringStringDictionary();
          string paramsPart = groups[3].Value;
          MatchCollection paramsMatches = _rxParams.Matches(paramsPart);
          foreach (Match paramsMatch in paramsMatches)
          {
            List<Group> paramsGroups = ProducerStringHelper.GetEffectiveMatchGroups(paramsMatch);

            string paramName = paramsGroups[1].Value;
            string paramValue = paramsGroups[2].Value;

            // If a parameter name repeats, the last value wins.
            parameters[paramName] = paramValue;
          }

          string gridTypeStr = groups[1].Value;
          HtmlGridDefinition.GridType gridType = TemplateHelper.GetHtmlGridDefinitionGridTypeByString(gridTypeStr);

          RenderGrid generator;
          switch (gridType)
          {
            case HtmlGridDefinition.GridType.Menu:
              generator = new RenderMenuGrid(Dispatcher, Context); break;
            case HtmlGridDefinition.GridType.TopMenuItem:
              generator = new RenderTopMenuItem(Dispatcher, Context); break;
            case HtmlGridDefinition.GridType.XMenu:
              generator = new RenderXMenuGrid(Dispatcher, Context); break;
            case HtmlGridDefinition.GridType.Path:
              generator = new RenderPathGrid(Dispatcher, Context); break;
            case HtmlGridDefinition.GridType.Area:
              generator = new RenderAreaGrid(Dispatcher, Context); break;
            case HtmlGridDefinition.GridType.WebArticleOverview:
              generator = new RenderWebArticleOverviewGrid(Dispatcher, Context); break;
            case HtmlGridDefinition.GridType.Toc:
              generator = new RenderTocGrid(Dispatcher, Context); break;
            default:
              generator = null; break;
          }

          if (generator != null)
          {
            if (Log != null)
              Log.Log(LogLevel.BelowNormal, string.Format(Properties.Resources.Str_RenderGridMacros_GridTemplate,
                DBObjectBase.GetDictionaryString(parameters, "grid-template")));

            generator.FillFromParameters(parameters);

            // The lookup happens after FillFromParameters, so the generator already carries this
            // tag's parameters. A null result means there is no cached code.
            string codeCache = Engine.CodeCacheManager.LoadGridCode(this, generator);
            if (codeCache == null)
            {
              string replaceWith = generator.Render();
              Engine.CodeCacheManager.StoreGridCode(this, generator, replaceWith);
              textToProcess = textToProcess.Replace(match.Value, replaceWith);
            }
            else
              textToProcess = textToProcess.Replace(match.Value, codeCache);
          }
          else
          {
            if (Log != null)
              Log.LogWarning(string.Format(Properties.Resources.Str_RenderGridMacros_CannotReplaceTableDefinition, gridType));
          }
        }
        return textToProcess;
      }
      // Text without any grid tag is returned unchanged.
      return textToProcess; 
    }

    /// <summary>
    /// There is nothing to prepare, since the regexes are static and compiled once.
    /// </summary>
    protected override void DoInitialize()
    { }

    #endregion
  }
}
