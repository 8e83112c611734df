/*
 * Pairs one app's PHP requirements with the shared server-capabilities object that created it.
 * Every check reads the owner's extensions and write flag when it is called, so the results change
 * as the test fills in the owner after construction.
 */
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

public sealed class WebServerAvailableAppCapability
{
    private WebServerAvailableCapabilities _owner;

    public string AppName
    {
        get;
    }

    /// <summary>
    /// True only when the app lists at least one folder that must be writable and the owner reports
    /// no write access from within PHP.
    /// </summary>
    public bool HasMissingWritePermissions
    {
        get
        {
            string[]? folderWritePermissions = RequiredAppCapability.FolderWritePermissions;
            if (folderWritePermissions != null && folderWritePermissions.Length > 0)
            {
                return !_owner.HasFileSystemWritePermissionsFromWithinPhp;
            }
            return false;
        }
    }

    public PhpRequirementsModel RequiredAppCapability
    {
        get;
    }

    public WebServerAvailableAppCapability(string appName, WebServerAvailableCapabilities owner, PhpRequirementsModel requiredAppCapability)
    {
        _owner = owner;
        AppName = appName;
        RequiredAppCapability = requiredAppCapability;
    }

    public bool HasAllExtensions()
    {
        PhpRequirementsModel requiredAppCapability = RequiredAppCapability;
        // A null or empty extension list means nothing is required, so the result is true.
        if (requiredAppCapability.Extensions != null && requiredAppCapability.Extensions.Length > 0)
        {
            // Every required extension must be found, using a case-insensitive match.
            return requiredAppCapability.Extensions.All(HasExtension);
        }
        return true;
    }

    internal bool HasExtension(string extension)
    {
        // If the server reported no extensions, every extension counts as missing.
        if (_owner.PhpExtensions != null && _owner.PhpExtensions.Length > 0)
        {
            return Enumerable.Any(_owner.PhpExtensions, (string e) => e.EqualsNoCase(extension));
        }
        return false;
    }

    public bool HasWritePermission()
    {
        // A null folder list gives false. An empty list gives true because All over no items is
        // true.
        if (RequiredAppCapability.FolderWritePermissions != null)
        {
            // The folder itself is not used. Each folder gets the owner's single write flag.
            return RequiredAppCapability.FolderWritePermissions.All((string _) => _owner.HasWritePermission());
        }
        return false;
    }
}
