/*
 * Expands #system(...) macros with application and clock values. DoInitialize stores fixed strings
 * about the running application, the current date and time, and the rendering context's unique ID
 * in Macros. DoProcess replaces each match with the stored value or, when date or time has a
 * format argument, with the current time formatted on the spot, passing each result through a new
 * RenderDispatcher first.
 */
using System;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
    public class RenderSystemMacros : RenderMacrosBase
    {
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// Same shape as the page macro pattern, but the argument may also contain ; and :, which
        /// time formats such as HH:mm need.
        /// </summary>
        private const string Searchpattern = @"#system\(\s*\'?(\w+)\'?\s*,?\s*(\'?([\w_,.;:% ]+)\'?)?\s*\)";
        private readonly Regex _rx = new Regex(Searchpattern);

        public RenderSystemMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#system("))
            {
                Engine.Gui.CheckAsyncStopProcessing();

                MatchCollection matchCollection = _rx.Matches(textToProcess);
                foreach (Match match in matchCollection)
                {
                    var groupCollection =
                        ProducerStringHelper.GetEffectiveMatchGroups(match);
                    string parameterName = groupCollection[1].Value;
                    string macroProcessedValue = String.Empty;
                    // Without an argument the name is looked up in Macros, so date and time give
                    // the values captured when DoInitialize ran, not at processing time.
                    if (groupCollection.Count <= 2)
                    {
                        macroProcessedValue = Macros[parameterName];
                    }
                    else
                    {
                        // Quotes are trimmed before formatting; for example #system(time, 'HH:mm')
                        // formats DateTime.Now with HH:mm.
                        string parameterValue = groupCollection[2].Value.Trim('\'');

                        if (parameterName == "date" || parameterName == "time")
                        {
                            macroProcessedValue = DateTime.Now.ToString(parameterValue);
                        }
                        // Any other name with an argument keeps the empty string, so the macro
                        // text is replaced by nothing.
                        macroProcessedValue = macroProcessedValue.Trim('\'');
                    }
                    RenderDispatcher renderer =
                        new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref macroProcessedValue);

                    textToProcess = textToProcess.Replace(match.Value, macroProcessedValue);
                }
            }
            return textToProcess;
        }

        protected override void DoInitialize()
        {
            Version appVersion = _host.ApplicationBuildVersion;
            string appLicenseShortName = _host.ApplicationLicenseShortName;

            Macros["app_name"] = RuntimeBase.RuntimeBaseConfiguration.ApplicationTitle;
            Macros["app_version"] = String.Format("{0} {1}", appVersion, appLicenseShortName).Trim();
            Macros["date"] = DateTime.Now.ToShortDateString();
            Macros["time"] = DateTime.Now.ToShortTimeString();
            Macros["contextunique"] = Context.UniqueID;
            Macros["app_build"] = String.Format("{0}, {1} ({2})", appVersion, _host.ApplicationBuildDate,
                                                _host.ApplicationBuildFlavour);
            // Only the build component of the version, with invariant digits, while the build date
            // below follows the current UI culture.
            Macros["app_build_number"] = appVersion.Build.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Macros["app_build_date"] = _host.ApplicationBuildDate.ToString(System.Globalization.CultureInfo.CurrentUICulture);
            Macros["app_build_flavour"] = _host.ApplicationBuildFlavour;
        }
    }
}
