/*
 * Async callback given a detected CMS type name; it answers with a bool.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;

public delegate Task<bool> CmsTypeDetectedDelegate( string cmsType );
