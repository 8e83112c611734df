using System.Reflection;
using NorvoFen.AppVersion;
using Xunit;

namespace NorvoFen.Tests.AppVersion
{
    public class AppVersionInfoTests
    {
        [Fact]
        public void VersionAndTitleComeFromTheBuiltAssembly()
        {
            var assembly = typeof(AppVersionInfo).Assembly;
            Assert.Equal(assembly.GetName().Version, AppVersionInfo.Version);
            Assert.Equal(17, AppVersionInfo.Version.Major);
            // "17.2.0" loses its trailing zero parts.
            Assert.Equal("17.2", AppVersionInfo.VersionIntelligent);
            Assert.Equal(AppVersionInfo.Version, AppVersionInfo.FileVersion);
            Assert.Equal("NorvoFen", assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title);
        }
    }
}
