using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;

using Properties = NorvoFen.RuntimeBusinessLogic.Properties;
using RuntimeBase = NorvoFen.RuntimeBase;


namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros {
	/// <summary>
	/// Enthält Methoden, die Makros im angegebenen Text verarbeiten.
	/// </summary>
	public class RenderTagMacros : RenderMacrosBase {
		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="dispatcher"></param>
		/// <param name="context"></param>
		public RenderTagMacros(RenderDispatcher dispatcher, RenderingContext context)
			: base(dispatcher, context) {
		}

		/// <summary>
		/// Setup.
		/// </summary>
		protected override void DoInitialize() {
		}

		/// <summary>
		/// Ersetzt die Textpassagen mit Tag-Makros im angegebenen Text durch generierte Ausgabetexte.
		/// <zp:tag name="name">text</zp:tag>
		/// </summary>
		/// <param name="textToProcess">Der zu verarbeitende Text.</param>
		/// <returns></returns>
		protected override string DoProcess(string textToProcess) {
            // Rendern des Textes zunächst nur, falls der Text überhaupt Tags
            // beinhaltet. Das spart viel CPU-Zeit, da in den meisten verarbeiteten Texten keine 
            // Tags auftreten und die Render-Expression hohe CPU-Last erzeugt
            string searchForStartText = "<zp:tag";
            if (textToProcess.Contains(searchForStartText)) {
                Engine.Gui.CheckAsyncStopProcessing();
                #region Tags bearbeiten

                int ix;
                int start = 0;
                while (start < textToProcess.Length) {
                    ix = textToProcess.IndexOf("</zp:tag>", start);
                    if (ix <= 0) break;
                    string head = textToProcess.Substring(0, ix);
                    MatchCollection ms = _rx.Matches(head);
                    start = ix + 1;
                    if (ms.Count > 0) {
                        Match m = ms[ms.Count - 1];
                        List<Group> grps = RuntimeBase.Code.Sys.ProducerStringHelper.GetEffectiveMatchGroups(m);
                        //			ax ay
                        // <zp:tag name="dkx">dd</zp:tag>
                        //					el
                        // value ax-ay : name
                        // einzige el-x : content
                        string name = grps[1].Value;
                        TagTemplate template = TemplateProject.TagTemplateManager.GetTagTemplateByName(name);
                        if (DBObjectBase.IsNullOrEmpty(template) && Log != null) {
							((ILogTargetSimple)Log).LogWarning(string.Format(Properties.Resources.Str_RenderTagMacros_CannotReplaceTagmacro,
								name, TemplateProject.Settings.Title, System.IO.Path.GetFileName(Page.TemplateFileName), Page.FrameFileName));
                        }

                        string start_code = string.Empty;
                        string end_code = string.Empty;
                        if (!DBObjectBase.IsNullOrEmpty(template)) {
                            start_code = template.StartTagCode;
                            end_code = template.EndTagCode;

                            RenderDispatcher dispatcher1 = new RenderDispatcher(Dispatcher, Context, ref start_code);
                            RenderDispatcher dispatcher2 = new RenderDispatcher(Dispatcher, Context, ref end_code);
                        }

                        textToProcess = textToProcess.Substring(0, ix) + end_code + textToProcess.Substring(ix + 9);

                        int a = m.Index;
                        string ax = textToProcess.Substring(0, a);
                        string dx = textToProcess.Substring(m.Index + m.Length);
                        textToProcess = ax + start_code + dx;
                        start = ix + end_code.Length + start_code.Length - m.Length;

                    }
                }
                #endregion
            }
			return textToProcess;
		}

		#region Members
		private const string _SEARCHPATTERN = @"<zp:tag\s+name\s*=\s*""([^""]+)""\s*>";

		private static readonly Regex _rx = new Regex(
			                @"<zp:tag\s+name\s*=\s*""([^""]+)""\s*>",
			                RegexOptions.Compiled);

		#endregion		// Members
	}
}
