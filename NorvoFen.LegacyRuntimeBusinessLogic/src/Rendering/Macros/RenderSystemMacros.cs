/*
 * Expands #system(...) macros into application and clock values. DoInitialize fills Macros with
 * build, version, license and context values, plus the date and time as of initialization.
 * DoProcess replaces each match from that table or, when date or time comes with an argument,
 * formats the current clock with it. Each replacement passes by reference through a new
 * RenderDispatcher before it is inserted.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    public class RenderSystemMacros : RenderMacrosBase
    {
        #region Constants

        /// <summary>
        /// Unlike the #page pattern, the argument may also hold semicolons and colons, so a time
        /// format such as 'HH:mm' matches.
        /// </summary>
        private const string Searchpattern = @"#system\(\s*\'?(\w+)\'?\s*,?\s*(\'?([\w_,.;:% ]+)\'?)?\s*\)";

        #endregion

        #region Fields

        private readonly Regex _rx = new Regex(Searchpattern);
        private readonly IRuntimeBusinessLogicHost _host;

        #endregion

        #region Construction

        public RenderSystemMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        #region RenderMacrosBase Members

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#system("))
            {
                Engine.Gui.CheckAsyncStopProcessing();
                MatchCollection ms = _rx.Matches(textToProcess);
                foreach (Match m in ms)
                {
                    var gs = ProducerStringHelper.GetEffectiveMatchGroups(m);
                    var macro = gs[1].Value;
                    var rplacement = string.Empty;

                    if (gs.Count <= 2)
                    {
                        rplacement = Macros[macro];
                    }
                    else
                    {
                        var macroArgument = gs[2].Value.Trim('\'');
                        // With an argument, date and time read DateTime.Now at processing time
                        // rather than the value stored at initialization. Any other name keeps the
                        // empty starting value, and its occurrence is replaced by that.
                        if (macro == "date" || macro == "time")
                        {
                            rplacement = DateTime.Now.ToString(macroArgument);
                        }
                        rplacement = rplacement.Trim('\'');
                    }

                    new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref rplacement);
                    textToProcess = textToProcess.Replace(m.Value, rplacement);
                }
            }
            return textToProcess;
        }

        protected override void DoInitialize()
        {
            Version ver = _host.ApplicationBuildVersion;
            string lt = _host.ApplicationLicenseShortName;
            Macros["app_name"] = RuntimeBaseConfiguration.ApplicationTitle; 
            Macros["app_version"] = string.Format("{0} {1}", ver, lt).Trim ();
            Macros["date"] = DateTime.Now.ToShortDateString();
            Macros["time"] = DateTime.Now.ToShortTimeString();
            Macros["contextunique"] = Context.UniqueID;
            Macros["app_build"] = string.Format("{0}, {1} ({2})", ver, _host.ApplicationBuildDate, _host.ApplicationBuildFlavour);
            Macros["app_build_number"] = ver.Build.ToString(CultureInfo.InvariantCulture);
            Macros["app_build_date"] = _host.ApplicationBuildDate.ToString(CultureInfo.CurrentUICulture);
            Macros["app_build_flavour"] = _host.ApplicationBuildFlavour;
        }
        #endregion
    }
}
