/*
 * Five ordered levels whose underlying values run from 0 (Lowest) to 4 (Highest), so numeric
 * comparison follows their order.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public enum ThreadQueueWorkItemPriority
{
    Lowest,
    BelowNormal,
    Normal,
    AboveNormal,
    Highest
}
