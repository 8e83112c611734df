/*
 * Holds what a PHP test found on a web server: whether it was tested, the raw version text, the
 * extensions and whether PHP can write to the file system. The constructor builds one app
 * capability for each app requirement and passes this instance as its owner. Those objects read
 * the values above later, so they must be set before the app checks run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

public sealed class WebServerAvailableCapabilities
{
    public WebServerAvailableAppCapability[]? AvailableAppCapabilities
    {
        get;
        private set;
    }

    public bool HasTestedPhpServer
    {
        get;
        internal set;
    }

    /// <summary>
    /// Keeps the leading digits of each dot part of the raw text, so "8.1.2-ubuntu" gives 8.1.2;
    /// a part without them is dropped. If fewer than two numeric parts are found, or the
    /// text is missing, the result is 0.0, which the version checks treat as below any real
    /// minimum.
    /// </summary>
    public Version PhpServerVersion
    {
        // For example, "8.1.2-ubuntu" splits into "8", "1" and "2-ubuntu". TakeWhile keeps "2", so
        // the result is 8.1.2.
        get
        {
            if (!string.IsNullOrEmpty(PhpServerVersionRaw) && PhpServerVersionRaw.Split('.').Length >= 2)
            {
                List<string> list = new List<string>();
                string[] array = PhpServerVersionRaw.Split('.');
                foreach (string text in array)
                {
                    // A part with no leading digits becomes an empty string. TryParse fails on it,
                    // so that part is dropped.
                    if (int.TryParse(new string(text.TakeWhile(char.IsDigit).ToArray()), out var number))
                    {
                        list.Add(number.ToString());
                    }
                }
                if (list.Count < 2)
                {
                    return new Version();
                }
                try
                {
                    return new Version(string.Join(".", list.ToArray()));
                }
                catch (FormatException)
                {
                    return new Version();
                }
            }
            return new Version();
        }
    }

    /// <summary>
    /// The getter is private, so code outside the class sees the version only through
    /// PhpServerVersion.
    /// </summary>
    public string? PhpServerVersionRaw
    {
        private get;
        set;
    }

    public string[]? PhpExtensions
    {
        get;
        internal set;
    }

    public bool HasFileSystemWritePermissionsFromWithinPhp
    {
        get;
        internal set;
    }

    /// <summary>
    /// Does exactly what the constructor does.
    /// </summary>
    public static WebServerAvailableCapabilities GetAll(PhpRequiredCapabilities? reqs)
    {
        return new WebServerAvailableCapabilities(reqs);
    }

    public WebServerAvailableCapabilities(PhpRequiredCapabilities? reqs)
    {
        if (reqs == null)
        {
            // With no requirements the list is empty, not null.
            AvailableAppCapabilities = Array.Empty<WebServerAvailableAppCapability>();
            return;
        }
        // Passing this lets each app capability read the test results that are stored here later.
        AvailableAppCapabilities = (from capability in reqs.AllRequirements
                                    select new WebServerAvailableAppCapability(capability.AppName, this, capability)).ToArray();
    }

    /// <summary>
    /// Copies the values into new arrays. The copied app capabilities still have the other instance
    /// as their owner. The file-system write flag is not copied, so it keeps its current value.
    /// </summary>
    public void CopyFrom(WebServerAvailableCapabilities other)
    {
        AvailableAppCapabilities = ((other.AvailableAppCapabilities == null) ? null : new List<WebServerAvailableAppCapability>(other.AvailableAppCapabilities).ToArray());
        HasTestedPhpServer = other.HasTestedPhpServer;
        PhpServerVersionRaw = other.PhpServerVersionRaw;
        PhpExtensions = ((other.PhpExtensions == null) ? null : new List<string>(other.PhpExtensions).ToArray());
    }

    public bool HasWritePermission()
    {
        return HasFileSystemWritePermissionsFromWithinPhp;
    }
}
