/*
 * Computes a step total: one base step plus one for each enabled flag.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading;

internal static class StepsHelper
{
    internal static int GetTotalSteps(bool createBackup, bool validate, bool move)
    {
        // Example: backup and move only gives 1 + 1 + 0 + 1 = 3.
        return 
            1
            + (createBackup == true ? 1 : 0)
            + (validate == true ? 1 : 0)
            + (move == true ? 1 : 0)
        ;
    }
}
