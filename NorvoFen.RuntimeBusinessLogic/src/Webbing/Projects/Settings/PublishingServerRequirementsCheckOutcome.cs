/*
 * Result of a publishing server requirements check: passed, issues found, or failed.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

public enum PublishingServerRequirementsCheckOutcome
{
   Passed,

   IssuesFound,

   Failed
}
