/*
 * Records whether publishing is disabled, together with an extra JSON string, in the web project's
 * dynamic settings, and later refuses publishing by throwing PublishForbiddenException.
 * StorePublishingDisabled writes both keys. CheckThrowForbidden reads them back through
 * isPublishingForbidden, which also consults two app settings and the license state. The two
 * methods share state only through the project's settings store.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
using System;
using System.Configuration;
using Common;
using CommonInterfaces;
using LicensingV125;
using Ralvenor.VoyagerLibrary.Common;
using Webbing.Projects;

public sealed class PublishForbiddenController
{
    public PublishForbiddenController(WebProject project)
    {
        this.webProject = project;
    }

    public void StorePublishingDisabled(bool publishingDisabled, string additionalJson)
    {
        this.webProject.SettingsDynamic["publishingDisabled.additionalJson"] = additionalJson;
        this.webProject.SettingsDynamic["publishingDisabled.disabled"] = publishingDisabled;
        // Both keys are set before the single Flush, so one call persists the flag and its JSON
        // together.
        this.webProject.SettingsDynamic.Flush();
    }

    public void CheckThrowForbidden(Action? actionBeforeThrow = null)
    {
        if (isPublishingForbidden)
        {
            LogAndTraceHelper.LogInfo("Veröffentlichen ist deaktiviert, werfe jetzt Fehler.");

            if (actionBeforeThrow != null)
            {
                // The callback runs after logging and before the throw, so callers can react while
                // the exception is still pending.
                actionBeforeThrow();
            }

            // The stored JSON travels with the exception; the "as string" cast yields null when
            // the setting is missing or not a string.
            throw new PublishForbiddenException(
                "Veröffentlichen ist deaktiviert." +
                "\r\n" +
                "\r\n" +
                "Bitte erwerben Sie eine kommerzielle Lizenz.",
                this.webProject.SettingsDynamic["publishingDisabled.additionalJson"] as string);
        }
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this reads as global || ((freeware || force)
    /// &amp;&amp; disabled). Example: with the global setting off, a freeware license and a stored
    /// flag of false, the result is not forbidden; with the global setting on, it is forbidden
    /// whatever the stored flag says.
    /// </summary>
    private bool isPublishingForbidden =>
        ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["globalForceFreewareForPublishForbiddenCheck"]) ||
        (LicenseManager.Instance.IsFreeware ||
        ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["forceFreewareForPublishForbiddenCheck"])) &&
        ConvertHelper.ToBoolean(
        this.webProject.SettingsDynamic["publishingDisabled.disabled"]);

    private WebProject webProject;
}
}
