/*
 * Bit flags for pages and articles; All is 3, both bits together.
 */
namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;

[Flags]
public enum CheckAndSetVisibilityMode
{
    Pages = 1,
    Articles = 2,
    All = 3
}
