/*
 * Renders a string as a Razor template against one model object and returns other text unchanged.
 * One engine is created lazily for the whole process. A static set records which template key and
 * model type pairs are already compiled, so later runs only execute. Every compile and run goes
 * through one static lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RazorEngine.Templating;
using RazorEngine;
using RazorEngine.Configuration;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeBusinessLogic.Razor
{
	public sealed class RazorCompilation
	{
		private object _model;
		private static readonly HashSet<string> _everCompiled = new();
		private static readonly Lazy<IRazorEngineService> _service = new(() => RazorEngineService.Create(new TemplateServiceConfiguration
		{
			Debug = false,
			DisableTempFileLocking = true,
			CachingProvider = new DefaultCachingProvider(_ => { })
		}));
		private static readonly Lock ThreadLock = new();

		public RazorCompilation(object model)
		{
			_model = model;
		}

		public static void ResetEverCompiled()
		{
			lock (ThreadLock)
			{
				_everCompiled.Clear();
			}
		}

		public string Run(string text)
		{
			// Because && binds tighter than ||, the text is returned as is when it is blank, has
			// no '@', or is a valid e-mail address that does not start with '@'.
			if (string.IsNullOrWhiteSpace(text) || !text.Contains("@") || !text.StartsWith("@") && text.IsValidEMailAddress())
			{
				return text;
			}

			// The key is built from the text's hash code only.
			string templateKey = "templateKey-" + text.GetHashCode().ToString();

			lock (ThreadLock)
			{
				// The set entry joins the template key and the model's assembly-qualified type
				// name, so the same text used with two model types compiles twice.
				if (_everCompiled.Add(templateKey + "|" + _model.GetType().AssemblyQualifiedName))
				{
					// Compiles once per key and model type; ResetEverCompiled makes the next run compile again.
					_service.Value.Compile(text, templateKey, _model.GetType());
				}

				return _service.Value.Run(templateKey, _model.GetType(), _model);
			}
		}
	}
}
