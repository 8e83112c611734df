using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

/// <summary>
/// Ob Test von Login
/// </summary>
public enum PublishingServerRequirementsCheckOrigin
{
   /// <summary>
   /// Tells whether the check ran during a connection test or was started explicitly.
   /// </summary>
   ConnectionTest,
   
   ExplicitCheck
}
