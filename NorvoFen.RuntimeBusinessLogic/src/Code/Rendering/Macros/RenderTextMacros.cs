using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{
	/// <summary>
	/// Stellt die Klasse der Makroerweitung zum rendern von anderen Textvorlagen dar
	/// </summary>
	public class RenderTextMacros : RenderMacrosBase
	{
		/// <summary>
		/// The regx pattern that denotes the macro-name
		/// </summary>
		private const string _SEARCHPATTERN = @"#text\(\s*\'?([^'\)]+)\'?\s*\)";

		/// <summary>
		/// Incorporates the regular expression for macro detection
		/// </summary>
		private static readonly Regex _rx = new Regex(_SEARCHPATTERN, RegexOptions.Compiled);

	    /// <summary>
	    /// Initializes a new instance of the <see cref="RenderTextMacros"/> class.
	    /// </summary>
	    /// <param name="dispatcher">The dispatcher.</param>
	    /// <param name="context">The context.</param>
	    public RenderTextMacros(RenderDispatcher dispatcher, RenderingContext context)
            : base(dispatcher, context)
        { }

		#region IRenderMacros Member

		/// <summary>
        /// Führt die (dynamische) Auflösung der Makros aus
        /// </summary>
        protected override string DoProcess(string textToProcess)
        {
            // This cheap substring test skips the regex for text without any placeholder.
            if (textToProcess.Contains("#text("))
            {
                this.Engine.Gui.CheckAsyncStopProcessing();
                MatchCollection matches = _rx.Matches(textToProcess);
                foreach (Match match in matches)
                {
                    List<Group> gc = match.GetEffectiveMatchGroups();
                    // Group 1 is the block name without the optional quotes, so "#text( 'footer'
                    // )" yields "footer". A name cannot contain a quote or ')'.
                    string templateFileName = gc[1].Value;
                    Code.Template.Entities.TextTemplate textTemplate = this.TemplateProject.TextTemplateManager.GetTextTemplate(templateFileName);
                    if (DBObjectBase.IsNullOrEmpty(textTemplate) && Log != null)
                    {
                        this.Log.LogWarning(string.Format(Properties.Resources.Str_RenderTextMacros_CannotReplaceTextmacro, templateFileName, this.TemplateProject.Settings.Title, System.IO.Path.GetFileName(this.Page.TemplateFileName), this.Page.FrameFileName));
                    }
                    // A missing block becomes an empty string, so its placeholder is removed.
                    string sz = textTemplate == null ? string.Empty : textTemplate.Value;
                    // sz is passed by ref and rendered here, so the block's own placeholders are
                    // expanded before insertion.
                    var dummy = new RenderDispatcher(this.Dispatcher, base.Context, ref sz);
                    // Replace removes every occurrence of this placeholder at once. A later
                    // duplicate match then finds nothing left to replace.
                    textToProcess = textToProcess.Replace(match.Value, sz);
                }
            }

            return textToProcess;
        }
        #endregion

        #region IRenderMacros Member

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void DoInitialize()
        {
        }
		#endregion

        /// <summary>
        /// Gets the search pattern.
        /// </summary>
        /// <value>The search pattern.</value>
        public static string SearchPattern
        {
            get { return _SEARCHPATTERN; }
        }
    }
}
