/*
 * Expands #attribute(name) and #html(name) macros in page text, replacing each with the value of
 * the page attribute of that name after a nested dispatcher renders it, or with nothing if no such
 * attribute exists. DoesContainProcessableContent runs the same cheap substring test that
 * DoProcess uses before matching.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Gui;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Page;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Page;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros {
  public class RenderAttributeMacros : RenderMacrosBase {
    public RenderAttributeMacros(RenderDispatcher dispatcher, RenderingContext context)
      : base(dispatcher, context) {
    }

    /// <summary>
    /// Group 1 holds the macro kind and group 2 the name; the single quotes are optional, so
    /// #attribute('Title') and #attribute(Title) both yield Title.
    /// </summary>
    private const string _SEARCHPATTERN = @"#(attribute|html)\(\s*\'?([^'\)]+)\'?\s*\)";
    private static readonly Regex _rx = new Regex(_SEARCHPATTERN, RegexOptions.Compiled);

    /// <summary>
    /// Gets a <see cref="WebPage"/> specific value to check whether the textToProcess
    /// contains valid macros to process.
    /// </summary>
    /// <param name="text">The text to check.</param>
    /// <returns>
    /// Returns true if the textToProcess contains valid macros to process.
    /// </returns>
    public static bool DoesContainProcessableContent(string text) {
      if (string.IsNullOrEmpty(text))
        return false;

      // This is a plain substring check, so text with a marker but no well-formed macro still
      // returns true.
      return text.IndexOf("#attribute(") >= 0
             || text.IndexOf("#html(") >= 0;
    }

    protected override string DoProcess(string textToProcess) {
      string workingText = textToProcess;

      if (workingText.IndexOf("#attribute(") >= 0
          || workingText.IndexOf("#html(") >= 0) {

        Engine.Gui.CheckAsyncStopProcessing();
        // Matches come from the unchanged input, while replacements go into workingText.
        // string.Replace swaps every copy of a macro, so a repeated macro is resolved at its first
        // match and later matches find nothing left.
        MatchCollection mc = _rx.Matches(textToProcess);
        foreach (Match m in mc) {
          List<Group> effGroups = ProducerStringHelper.GetEffectiveMatchGroups(m);

          string ident = effGroups[1].Value;
          string args = effGroups[2].Value;
          WebAttribute foundAttribute = WebPage.GetAttributeByName(args);

          // An #html macro naming an unknown attribute is removed without a warning.
          if (DBObjectBase.IsNullOrEmpty(foundAttribute) && ident != "html" && Log != null) {
            ((ILogTargetSimple)Log).LogWarning(string.Format(Resources.Str_RenderAttributeMacros_CannotReplaceAttribute, args));
          }

          if (DBObjectBase.IsNullOrEmpty(foundAttribute)) {
            workingText = workingText.Replace(m.Value, string.Empty);
          } else {
            string value = foundAttribute.Value;
            // The constructor takes value by ref, so whatever it leaves there is what gets
            // inserted.
            RenderDispatcher d = new RenderDispatcher(Dispatcher, Context, ref value);
            workingText = workingText.Replace(m.Value, value);
          }
        }
      }

      return workingText;
    }

    protected override void DoInitialize() {
    }

    public static string SearchPattern {
      get { return _SEARCHPATTERN; }
    }
  }
}
