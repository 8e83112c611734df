/*
 * Lists the actions the command line can request. CommandsToPerform yields them in this declared
 * order.
 */
namespace NorvoFen.RuntimeBase.App;

public enum CommandLineCommands
{
    Build,
    Rebuild,
    Publish,
    Republish,
    CompactDatabase,
    ExecuteCommand,
    ImportFromActiveDirectory,
    CreateDatabaseViews
}
