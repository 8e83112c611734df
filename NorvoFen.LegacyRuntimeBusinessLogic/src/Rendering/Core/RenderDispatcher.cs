/*
 * Expands macro syntax in a text by passing it through a fixed chain of macro processors, each of
 * which receives this dispatcher. All work happens in the constructors: they store their
 * collaborators and overwrite the ref text with the result, so callers create an instance only to
 * transform a string. The parent-based constructor raises the nesting depth, which bounds
 * recursion, and a top-level dispatcher runs one extra nested pass when #attribute or #html
 * remains.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
	public class RenderDispatcher
	{
		readonly RenderingContext _context;
		readonly IRuntimeBusinessLogicHost _host;
		readonly IRenderingInputOutputContexts _inputOutputContexts;
		/// <summary>
		/// Zero for dispatchers built from a page, one more than the parent for nested ones;
		/// processing throws once it exceeds 30.
		/// </summary>
		readonly int _nestingDepth;
		readonly RenderPage _page;

		/// <summary>
		/// This overload sets no context, so the macro processors receive a null context.
		/// </summary>
		public RenderDispatcher(IRuntimeBusinessLogicHost host,
		                        RenderPage renderPage,
		                        IRenderingInputOutputContexts inputOutputContexts,
		                        ref string textToProcess)
		{
			_host = host;
			_page = renderPage;
			_inputOutputContexts = inputOutputContexts;
			// Fields are assigned before processing because this instance is handed to every macro
			// processor.
			textToProcess = doProcess(textToProcess);
		}

		public RenderDispatcher(IRuntimeBusinessLogicHost host,
		                        RenderPage renderPage,
		                        RenderingContext context,
		                        IRenderingInputOutputContexts inputOutputContexts,
		                        ref string textToProcess)
		{
			_host = host;
			_page = renderPage;
			_inputOutputContexts = inputOutputContexts;
			_context = context;
			textToProcess = doProcess(textToProcess);
		}

		public RenderDispatcher(IRuntimeBusinessLogicHost host,
		                        RenderDispatcher parent,
		                        RenderingContext context,
		                        IRenderingInputOutputContexts inputOutputContexts,
		                        ref string textToProcess)
		{
			_host = host;
			_inputOutputContexts = inputOutputContexts;
			// A nested dispatcher inherits its parent's page but takes its own context.
			_page = parent._page;
			_context = context;
			_nestingDepth = parent._nestingDepth + 1;
			textToProcess = doProcess(textToProcess);
		}

		RenderingContext Context
		{
			get
			{
				return _context;
			}
		}

		public RenderPage Page
		{
			get
			{
				return _page;
			}
		}

		public IRenderingInputOutputContexts InputOutputContexts
		{
			get
			{
				return _inputOutputContexts;
			}
		}

		string doProcess(string textToProcess)
		{
			// Text without any recognised marker is returned unchanged and skips the depth check.
			if (DoesContainDispatchableCode(textToProcess))
			{
				// A dispatcher at depth 31 or more throws instead of expanding.
				if (_nestingDepth > 30)
				{
					throw new
						RenderException(string.Format(Properties.Resources.Str_RenderDispatcher_NestingLevelIsTooDeep, 30));
				}

				// Order matters because each processor works on the previous one's output, so text
				// produced by an earlier stage can still be expanded by a later one but not by an
				// earlier one.
				textToProcess = new RenderIncludeMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderGridMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderTextMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderAttributeMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderWebMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderSystemMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderTagMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderPageMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);
				textToProcess = new RenderObjectIDMacros(_host, this, _context, _inputOutputContexts).Process(textToProcess);

				// Only the outermost dispatcher does the second pass; the nested dispatcher still
				// processes only if DoesContainDispatchableCode finds a marker.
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
				return false;

			if (textToProcess.Contains("oid://"))
				return true;

			if (textToProcess.Contains("<zp:"))
				return true;

			return (
						textToProcess.Contains("#attribute(") ||
						   textToProcess.Contains("#text(") ||
						   textToProcess.Contains("#web(") ||
						   textToProcess.Contains("#page(") ||
						   textToProcess.Contains("#system(") ||
						   textToProcess.Contains("#data(")
				   );
		}
	}
}
