/*
 * Script object named "Render" that lets scripts render markup in the current rendering state.
 * RenderText hands text to RenderScriptObjectController with the host, environment, context and
 * input/output contexts given at construction. Area builds area-grid markup from its arguments and
 * renders it through RenderText.
 */
using System;
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBase.Collections;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Rendering {
    [ComVisible(true)]
    public class RenderFunctionalitiesScriptObject : IScriptObject {
        private readonly RenderingContext _context;
        private readonly IRenderEnvironment _environment;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly IRenderingInputOutputContexts _inputOutputContexts;

        public RenderFunctionalitiesScriptObject(IRuntimeBusinessLogicHost host, IRenderEnvironment environment, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts) {
            _host = host;
            _environment = environment;
            _inputOutputContexts = inputOutputContexts;
            _context = context;
        }

        #region IScriptObject Members

        public string NameForScript {
            get { return "Render"; }
        }

        public string AlternativeNameForScript {
            get { return this.NameForScript; }
        }

        #endregion

        public string RenderText(string text) {
            // Null, empty or whitespace-only text is returned unchanged, without starting a
            // render.
            if (string.IsNullOrWhiteSpace(text))
                return text;

            // A new controller is made on each call. Inline-editing placeholders are kept in the
            // output.
            return new RenderScriptObjectController(_host, _environment, _context, _inputOutputContexts)
                   .RenderText(text, removeInlineEditing: false);
        }

        public string Area(object[] args) {
            // Index 0 is the area name and index 1 the grid template name. Either being null
            // raises ArgumentNullException naming "args".
            if (args.GetValueOrDefault(0) == null)
                throw new ArgumentNullException("args", "Area name is missing.");
            if (args.GetValueOrDefault(1) == null)
                throw new ArgumentNullException("args", "Grid template name is missing.");

            // Fixed to one row and zero columns. Example: args {"main", "list"} gives area-name
            // "main", grid-template "list" and valid-articlestyle "*", the default when index 2 is
            // absent.
            var t =
                String.Format(
                    @"<zp:grid type=""area"">
						<zp:param name=""area-name"" value=""{0}"" />
						<zp:param name=""rows"" value=""1"" />
						<zp:param name=""cols"" value=""0"" />
						<zp:param name=""grid-template"" value=""{1}"" />
						<zp:param name=""valid-articlestyle"" value=""{2}"" />
					</zp:grid>",
                    args.GetValueOrDefault(0),
                    args.GetValueOrDefault(1),
                    args.GetValueOrDefault(2, @"*")
                    );
            return RenderText(t);
        }
    }
}
