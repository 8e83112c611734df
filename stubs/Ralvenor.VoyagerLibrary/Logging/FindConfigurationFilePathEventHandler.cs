// Stand-in for the maker's Ralvenor.VoyagerLibrary: returns the path of the configuration file that holds the logging setup.
namespace Ralvenor.VoyagerLibrary.Logging
{
    public delegate string FindConfigurationFilePathEventHandler(object sender);
}
