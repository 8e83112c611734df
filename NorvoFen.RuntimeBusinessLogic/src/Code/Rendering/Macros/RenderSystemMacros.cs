/*
 * Expands #system(...) macros in rendered text. DoInitialize fills the Macros table with the
 * application name, version, build details and the current date and time. DoProcess finds each
 * macro call with a regex and replaces it. A call with no argument takes its value from the table,
 * while a date or time call with an argument formats the current time using that argument. Each
 * replacement text is handed by ref to a new RenderDispatcher before it is substituted.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Sys;

using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;


namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{
    /// <summary>
    /// Renders the #system(...) macros.
    /// </summary>
    public class RenderSystemMacros : RenderMacrosBase
    {

        /// <summary>
        /// Captures the macro name, quoted or bare, and an optional argument made of word
        /// characters, commas, dots, semicolons, colons, percent signs and spaces; for example,
        /// #system(date, 'yyyy') yields the name date and the argument 'yyyy'.
        /// </summary>
        private const string _SEARCHPATTERN = @"#system\(\s*\'?(\w+)\'?\s*,?\s*(\'?([\w_,.;:% ]+)\'?)?\s*\)";

        private static readonly Regex _rx = new Regex(_SEARCHPATTERN, RegexOptions.Compiled);



        public RenderSystemMacros(RenderDispatcher dispatcher, RenderingContext context) : base (dispatcher, context)
        {
        }


        #region Processing
        /// <summary>
        /// #system(app_name)
        /// #system(app_version)
        /// #system(app_build)
        /// #system(app_build_number)
        /// #system(app_build_date)
        /// #system(app_build_flavour)
        /// 
        /// #system(date)
        /// #system(time)
        /// 
        /// </summary>
        /// <param name="textToProcess"></param>
        /// <returns></returns>
        /// 
        protected override string DoProcess(string textToProcess)
        {

            if (textToProcess.Contains("#system("))
            {
                Engine.Gui.CheckAsyncStopProcessing();


                MatchCollection reader = _rx.Matches(textToProcess);

                foreach (Match match in reader)
                {
                    //decompose found match
                    List<Group> list = ProducerStringHelper.GetEffectiveMatchGroups(match);
                    string macro = list[1].Value;
                    string text = string.Empty;

                    // When only the match and name groups are present, the value comes from the
                    // table filled by DoInitialize.
                    if (list.Count <= 2)
                        text = Macros[macro];
                    else
                    {
                        string prms = list[2].Value.Trim(new char[] { '\'' });
                        // Any other name given an argument leaves text empty, so the call is
                        // replaced by nothing; DateTime.Now here is read at processing time.
                        if (macro == "date" || macro == "time")
                        {
                            text = DateTime.Now.ToString(prms);
                        }
                        text = text.Trim(new char[] { '\'' });
                    }

                    //dispatch
                    RenderDispatcher dispatcher = new RenderDispatcher(Dispatcher, Context, ref text);
                    // Replace swaps every identical occurrence at once, so later matches of the
                    // same call find nothing left to replace.
                    textToProcess = textToProcess.Replace(match.Value, text);

                }

            }

            return textToProcess;
        }
        #endregion
        #region Initialization
        protected override void DoInitialize()
        {
            Version version = Host.Current.ApplicationBuildVersion;
            Macros["app_name"] = RuntimeBaseConfiguration.ApplicationTitle;
            Macros["app_version"] = version.ToString();
            // Captured once at initialization, so #system(date) without an argument shows the
            // initialization time rather than the render time.
            Macros["date"] = DateTime.Now.ToShortDateString();
            Macros["time"] = DateTime.Now.ToShortTimeString();

            Macros["app_build"] = string.Format("{0}, {1} ({2})",version,
                                                                 Host.Current.ApplicationBuildDate,
                                                                 Host.Current.ApplicationBuildFlavour);

            Macros["app_build_number"] = version.Build.ToString();
            Macros["app_build_date"] = Host.Current.ApplicationBuildDate.ToString();
            Macros["app_build_flavour"] = Host.Current.ApplicationBuildFlavour;



        }	
        #endregion



    }
}
