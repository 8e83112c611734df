/*
 * Four waiting modes. None is zero and therefore the default value.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public enum WaitFinishedMode
{
    None,
    All,
    MainGroup,
    CertainGroups
}
