using System;
using System.Diagnostics;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering {

	/// <summary>
	/// Contains all dispatching steps for text to convert in a specific rendering situation
	/// (this class can be nested).
	/// </summary>
	public class RenderDispatcher {

		/// <summary>
		/// Construct an instance of RenderDispatcher
		/// </summary>
		public RenderDispatcher (RenderPage renderPage, ref string textToProcess)
		{
			_page = renderPage;

			// The constructor does all the work: the caller's string is replaced by the fully
			// dispatched text, so the instance is only needed when it is passed on as a parent.
			textToProcess = DoProcess (textToProcess);
		}

		/// <summary>
		/// Construct an instance of RenderDispatcher
		/// </summary>
		public RenderDispatcher (RenderDispatcher parent, RenderingContext context, ref string textToProcess)
		{
			// A nested dispatcher always renders for the same page as its parent, but it takes its
			// own context.
			_page = parent._page;
			_context = context;
			// Each nested dispatcher is one level deeper than its parent; DoProcess refuses to go
			// past 30 levels, which stops includes that pull each other in from recursing forever.
			_nestingDepth = parent._nestingDepth + 1;

			textToProcess = DoProcess (textToProcess);
		}

		/// <summary>
		/// Returns the rendering-context that was initially passed to constructor
		/// </summary>
		public RenderingContext Context
		{
			get {
				return _context;
			}
		}

		/// <summary>
		/// Returns the RenderPage instance that was initially passed to constructor
		/// </summary>
		public RenderPage Page
		{
			get {
				return _page;
			}
		}

		/// <summary>
		/// Returns the nesting level of current dispatcher.
		/// After construction the value is 0, so the outer dispatcher is always zero!
		/// </summary>
		public int NestingDepth
		{
			get {
				return _nestingDepth;
			}
		}

		/// <summary>
		/// Do the work in the constructor and returns the final rendering text.
		/// No getter code at class user at seperately needed.
		/// </summary>
		string DoProcess (string textToProcess)
		{
			// Text with no recognised marker is returned as it is, without building any macro
			// processors.
			if (DoesContainDispatchableCode (textToProcess))
			{
				// Check nesting level to avoid infinite looping by the render engine !
				if (_nestingDepth > 30)
					throw new RenderException (Resources.Str_RenderDispatcher_NestingLevelIsTooDeep);

				// Include and grid macros run before the text, attribute and other macros, so the
				// text they insert is expanded by the later passes in this same round.
				textToProcess = new RenderIncludeMacros (this, _context).Process (textToProcess);

				textToProcess = new RenderGridMacros (this, _context).Process (textToProcess);

				textToProcess = new RenderTextMacros (this, _context).Process (textToProcess);
				textToProcess = new RenderAttributeMacros (this, _context).Process (textToProcess);
				textToProcess = new RenderWebMacros (this, _context).Process (textToProcess);
				textToProcess = new RenderSystemMacros (this, _context).Process (textToProcess);
				textToProcess = new RenderTagMacros (this, _context).Process (textToProcess);
				textToProcess = new RenderPageMacros (this, _context).Process (textToProcess);

				textToProcess = new RenderObjectIDMacros (this, _context).Process (textToProcess);

				// Only the outermost dispatcher runs a second round. Nested dispatchers have depth
				// 1 or more, so this never recurses more than once from here.
				if (_nestingDepth == 0) {
					if ( textToProcess.Contains ("#attribute") || textToProcess.Contains ("#html") )
						// Recursively do a new round of rendering, but "eat" the "envelope - header"
						// of the rendering processes.
						new RenderDispatcher (this, Context, ref textToProcess);
				}

				return textToProcess;
			}
			return textToProcess;
		}

		/// <summary>
		/// Check whether the text could be processed by the RenderDispatcher
		/// class for now (could be not even the complete dispatcher code !).
		/// For speed optimization purposes.
		/// </summary>
		/// <param name="textToProcess"></param>
		/// <returns></returns>
		public static bool DoesContainDispatchableCode (string textToProcess)
		{
			// Null and empty text are treated as having nothing to dispatch.
			if (String.IsNullOrEmpty (textToProcess))
				return false;

			if (textToProcess.Contains ("oid://"))
				return true;

			if (textToProcess.Contains ("<zp:"))
				return true;

			// These checks include the opening bracket, so a bare "#text" does not count. The
			// second round in DoProcess tests without the bracket.
			if ( textToProcess.Contains ("#attribute(") ||
				textToProcess.Contains ("#text(") ||
				textToProcess.Contains ("#web(") ||
				textToProcess.Contains ("#page(") ||
				textToProcess.Contains ("#system(") ||
				textToProcess.Contains ("#data(")
				)
				return true;

			return false;
		}

		readonly RenderingContext _context;
		readonly RenderPage _page;
		readonly int _nestingDepth;
	}
}
