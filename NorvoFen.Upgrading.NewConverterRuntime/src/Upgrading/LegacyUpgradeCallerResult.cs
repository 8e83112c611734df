/*
 * Holds the outcome values of a legacy upgrade call as settable properties, with no logic of its
 * own.
 */
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading;

public sealed class LegacyUpgradeCallerResult
{
    public string ProjectBasePath { get; set; }
    public bool DidMakeBackup { get; set; }
    public string FolderPathToDelete { get; set; }
    public SmartConnectionString SqlServerDestinationConnectionString { get; set; }
}
