/*
 * Holds fixed database-version thresholds and finds the latest database version at run time by
 * scanning converter types. It looks for instance methods named performUpdateToVersion followed by
 * digits and takes the highest number. The scan runs once, lazily: first it checks two fully named
 * types, and only if both give 0 does it check every loaded type whose name ends in
 * WebProjectUpgradeConverter. If nothing matches, the result is 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    public static class VersionNumbers
    {
        public static readonly Version WarnIfWidgetsOlderThanVersion = new Version(16,8,0,0);

        /// <summary>
        /// This has the same value as LatestVersion16DBVersion.
        /// </summary>
        public const int MajorVersionUpgradeIfLessOrEqualThan = 249;

        public const int LatestVersion12DBVersion = 207;

        public const int LatestVersion13DBVersion = 215;

        public const int LatestVersion14DBVersion = 228;

        public const int LatestVersion15DBVersion = 242;

        public const int LatestVersion16DBVersion = 249;

        /// <summary>
        /// The first read triggers the scan, and the value then stays fixed for the process, even
        /// if matching assemblies load later.
        /// </summary>
        public static int LatestWebProjectDatabaseVersion => LatestWebProjectDatabaseVersionValue.Value;

        /// <summary>
        /// This is an alias, so reading it also triggers or reuses the same scan.
        /// </summary>
        public static int LatestVersion17DBVersion => LatestWebProjectDatabaseVersion;

        /// <summary>
        /// This has the same value as LatestVersion15DBVersion.
        /// </summary>
        public const int LegacyIfLessDBVersion = 242;

        /// <summary>
        /// Projects with a DBVersion below this number will not be handled or loaded properly.
        /// </summary>
        public const int MinimumAllowedDatabaseVersion = 199;

        /// <summary>
        /// Lazy&lt;int&gt; in its default thread-safe mode runs the scan only once, even when first
        /// accessed from several threads.
        /// </summary>
        private static readonly Lazy<int> LatestWebProjectDatabaseVersionValue = new Lazy<int>(GetLatestWebProjectDatabaseVersion);


        private static int GetLatestWebProjectDatabaseVersion()
        {
            int maxVersion = 0;

            // Primary source: the loaded converter assemblies.
            maxVersion = Math.Max(maxVersion, GetMaxVersionFromTypeName(
                "NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.WebProjectUpgradeConverter",
                "NorvoFen.Upgrading.NewConverterRuntime"));

            maxVersion = Math.Max(maxVersion, GetMaxVersionFromTypeName(
                "NorvoFen.LegacyConverterRuntime.ConverterRuntime.Upgrading.Web.WebProjectUpgradeConverter",
                "NorvoFen.LegacyConverterRuntime"));

            // Either named type yielding a number skips the fallback; if both exist, the larger
            // maximum wins.
            if (maxVersion > 0)
            {
                return maxVersion;
            }

            // Fallback: take all loaded assemblies.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Types from assemblies that only partly load can come back as null entries, hence
                // the check below.
                foreach (var type in SafeGetTypes(assembly))
                {
                    if (type == null)
                    {
                        continue;
                    }

                    // The suffix match ignores case and the namespace, so any loaded type with
                    // such a name counts.
                    if (!type.Name.EndsWith("WebProjectUpgradeConverter", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    maxVersion = Math.Max(maxVersion, GetMaxVersionFromType(type));
                }
            }

            return maxVersion;
        }

        private static int GetMaxVersionFromTypeName(string typeName, string assemblyName)
        {
            // With throwOnError false, a missing assembly or type gives null, and this method then
            // returns 0.
            Type type = Type.GetType(typeName + ", " + assemblyName, throwOnError: false);

            if (type == null)
            {
                return 0;
            }

            return GetMaxVersionFromType(type);
        }

        private static int GetMaxVersionFromType(Type type)
        {
            int maxVersion = 0;

            // es müssen nicht alle methods public sein; deswegen NonPublic
            foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (!method.Name.StartsWith("performUpdateToVersion", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The prefix match ignores case but has a fixed length, so
                // "performUpdateToVersion249" leaves "249", which becomes 249.
                string numberPart = method.Name.Substring("performUpdateToVersion".Length);

                if (string.IsNullOrEmpty(numberPart))
                {
                    continue;
                }

                // Ziffer-only = weniger Fallstricke
                if (!numberPart.All(char.IsDigit))
                {
                    continue;
                }

                if (!int.TryParse(numberPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                {
                    // Digit strings too large for int, such as "99999999999", fail to parse and
                    // are skipped.
                    continue;
                }

                if (value > maxVersion)
                {
                    maxVersion = value;
                }
            }

            return maxVersion;
        }

        /// <summary>
        /// When loading fails, the exception's Types array holds the types that did load and null
        /// for those that did not.
        /// </summary>
        private static IEnumerable<Type> SafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException x)
            {
                // Partially loadable assembly: just use the loaded types
                return x.Types;
            }
        }
    }
}
