using System;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
  /// <summary>
  /// Processes text stream and hands off portions that contain macro code to appropriate macro processing modules.
  /// Acts as the glue code that makes it possible to process macro code within macro code (e.g. get attribute of 
  /// an include macro).
  /// </summary>
  public class RenderDispatcher
  {
    private const int DefaultMaxNestingLevel = 30;
    /// <summary>
    /// Zero means the limit has not been read yet; the getter loads it on first use and caches it
    /// for the process.
    /// </summary>
    private static int _maxNestingLevel = 0;

    //--- member vars ----------------------------------------------------------
    private readonly RenderingContext _context;
    private readonly RenderPage _page;
    private readonly int _nestingDepth;
    //--------------------------------------------------------------------------

    /// <summary>
    /// Creates a new RenderDispatcher object, which is able to translate special macro tags (macro code) by delegating 
    /// the task to various modules which handle certain classes of macro code.
    /// </summary>
    /// <param name="renderPage">RenderPage object.</param>
    /// <param name="textToProcess"></param>
    public RenderDispatcher(RenderPage renderPage, ref string textToProcess)
    {
      _page = renderPage;
      // The root dispatcher has no context and depth zero, and it writes the rendered text back
      // through the ref argument.
      textToProcess = doProcess(textToProcess);
    }

    /// <summary>
    /// Creates new RenderDispatcher object which is specifically linked to some other entity, e.g. 
    /// being invoked because of a render task on an include file.
    /// </summary>
    /// <param name="parent">RenderDispatcher of the entity (page or template or include file, for instance) which invokes this nested dispatcher.</param>
    /// <param name="context">RenderingContext</param>
    /// <param name="textToProcess">Reference to a string, which will be processed by the current and the nested dispatchers.</param>
    public RenderDispatcher(RenderDispatcher parent, RenderingContext context, ref string textToProcess)
    {
      // A nested dispatcher shares the page of its parent but takes its own context.
      _page = parent._page;
      _context = context;
      // Each nested dispatcher is one level deeper than its parent, which is what the nesting
      // limit in doProcess checks.
      _nestingDepth = parent._nestingDepth + 1;

      textToProcess = doProcess(textToProcess);
    }

    #region Properties    

    /// <summary>
    /// Gets RenderingContext object.
    /// </summary>
    public RenderingContext Context
    {
      get
      {
        return _context;
      }
    }

    /// <summary>
    /// Gets RenderPage object.
    /// </summary>
    public RenderPage Page
    {
      get
      {
        return _page;
      }
    }

    /// <summary>
    /// Depth in nesting calls.
    /// </summary>
    public int NestingDepth
    {
      get
      {
        return _nestingDepth;
      }
    }

    #endregion

    private string doProcess(string textToProcess)
    {
      if (DoesContainDispatchableCode(textToProcess))
      {
        // The depth is checked only when macro code remains, so plain text at any depth passes.
        // With the default of 30, a dispatcher at depth 31 throws.
        if (_nestingDepth > maxNestingLevel)
        {
          throw new RenderException(string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.Str_RenderDispatcher_NestingLevelIsTooDeep, maxNestingLevel));
        }

        // The macro passes run in this fixed order, and each one sees the output of the pass
        // before it, so reordering them changes what later passes can find.
        textToProcess = new RenderIncludeMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderGridMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderTextMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderAttributeMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderWebMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderSystemMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderTagMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderPageMacros(this, _context).Process(textToProcess);
        textToProcess = new RenderObjectIDMacros(this, _context).Process(textToProcess);

        // Only the root dispatcher makes this second pass, and that pass runs one level deeper.
        // Nested dispatchers never start it themselves, which keeps this step from recursing
        // again.
        if ((_nestingDepth == 0))
        {
          if (textToProcess.Contains("#attribute") || textToProcess.Contains("#html"))
          {
            // only make the recursive call when there is a chance we'll find #attribute (#data) - macro code
            // and when there is a chance we'll want to get the html of a text section.
            new RenderDispatcher(this, Context, ref textToProcess);
          }
        }
      }

      return textToProcess;
    }

    private static int maxNestingLevel
    {
      get
      {
        // A missing, invalid or non-positive setting gives the default. Such a value is never
        // cached, so the setting is read again on every call.
        if (_maxNestingLevel <= 0)
        {
          _maxNestingLevel = ConvertHelper.ToInt32(System.Configuration.ConfigurationManager.AppSettings["renderDispatcher.MaximumNestingLevel"], DefaultMaxNestingLevel);
        }
        return _maxNestingLevel;
      }
    }

    /// <summary>
    /// Returns true, if the text to process still contains macro code.
    /// </summary>
    public static bool DoesContainDispatchableCode(string textToProcess)
    {
      // Null or empty text holds no macro code, so doProcess returns it untouched.
      if (string.IsNullOrEmpty(textToProcess))
      {
        return false;
      }

      if (textToProcess.Contains("oid://"))
      {
        return true;
      }
      if (textToProcess.Contains("<zp:"))
      {
        return true;
      }
      // A bare "#html" is not listed here, so text holding only that never passes the check in
      // doProcess.
      if (textToProcess.Contains("#attribute(")
        || textToProcess.Contains("#text(")
        || textToProcess.Contains("#web(")
        || textToProcess.Contains("#page(")
        || textToProcess.Contains("#system(")
        || textToProcess.Contains("#data("))
      {
        return true;
      }

      return false;
    }
  }
}
