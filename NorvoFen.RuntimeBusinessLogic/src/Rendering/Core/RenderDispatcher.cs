/*
 * Expands macro markup in page text by running it through nine macro processors in a fixed order,
 * each taking the previous one's output. All the work happens in the constructors, which set the
 * fields and then rewrite the caller's string through the ref parameter. A dispatcher built from a
 * parent shares the parent's page and sits one nesting level deeper, which caps recursion.
 */
using System;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
	public class RenderDispatcher
	{
		/// <summary>
		/// Left null when the first constructor is used.
		/// </summary>
		private readonly RenderingContext _context;
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly IRenderingInputOutputContexts _inputOutputContexts;
		/// <summary>
		/// Zero for the two root constructors and one above the parent's for the parent-based one.
		/// </summary>
		private readonly int _nestingDepth;
		private readonly RenderPage _page;

		public RenderDispatcher(IRuntimeBusinessLogicHost host, RenderPage renderPage, IRenderingInputOutputContexts inputOutputContexts,
		                        ref string textToProcess)
		{
			_host = host;
			_page = renderPage;
			_inputOutputContexts = inputOutputContexts;
			// Processing must come after every field is set, because each macro processor is
			// handed this instance.
			textToProcess = doProcess(textToProcess);
		}

		public RenderDispatcher(IRuntimeBusinessLogicHost host, RenderPage renderPage, RenderingContext context,
		                        IRenderingInputOutputContexts inputOutputContexts, ref string textToProcess)
		{
			_host = host;
			_page = renderPage;
			_inputOutputContexts = inputOutputContexts;
			_context = context;
			textToProcess = doProcess(textToProcess);
		}

		public RenderDispatcher(IRuntimeBusinessLogicHost host, RenderDispatcher parent, RenderingContext context,
		                        IRenderingInputOutputContexts inputOutputContexts, ref string textToProcess)
		{
			_host = host;
			_inputOutputContexts = inputOutputContexts;
			_page = parent._page;
			_context = context;

			// Each level adds one: a root at 0 gives a child at 1 and a grandchild at 2.
			_nestingDepth = parent._nestingDepth + 1;
			textToProcess = doProcess(textToProcess);
		}

		private RenderingContext Context
		{
			get { return _context; }
		}

		public RenderPage Page
		{
			get { return _page; }
		}

		public IRenderingInputOutputContexts InputOutputContexts
		{
			get { return _inputOutputContexts; }
		}

		private string doProcess(string textToProcess)
		{
			// Text without any recognised marker is returned unchanged and never reaches the depth
			// check.
			if (DoesContainDispatchableCode(textToProcess))
			{
				// Depths 0 through 30 are processed. A dispatcher at depth 31 throws, but only if
				// its text still holds dispatchable code.
				if (_nestingDepth > 30)
				{
					throw new RenderException(string.Format(Properties.Resources.Str_RenderDispatcher_NestingLevelIsTooDeep,
					                                        30));
				}

				// Includes expand first, so any markup they bring in is seen by every later pass.
				// Object-ID links are resolved last.
				textToProcess =
					new RenderIncludeMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderGridMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderTextMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess =
					new RenderAttributeMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderWebMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderSystemMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderTagMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderPageMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderObjectIDMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);

				// Only the root makes this second pass. The pass runs as a child at depth 1, so it
				// cannot start a third pass from this check, and it rewrites textToProcess through
				// ref.
				if (_nestingDepth == 0)
				{
					if (textToProcess.Contains("#attribute") || textToProcess.Contains("#html"))
					{
						new RenderDispatcher(_host, this, Context, _inputOutputContexts, ref textToProcess);
					}
				}

				return textToProcess;
			}
			return textToProcess;
		}

		public static bool DoesContainDispatchableCode(string textToProcess)
		{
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

			if (textToProcess.Contains("#attribute(") || textToProcess.Contains("#text(") ||
			    textToProcess.Contains("#web(") || textToProcess.Contains("#page(") ||
			    textToProcess.Contains("#system(") || textToProcess.Contains("#data("))
			{
				return true;
			}

			return false;
		}
	}
}
