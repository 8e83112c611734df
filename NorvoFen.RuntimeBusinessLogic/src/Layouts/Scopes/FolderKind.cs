/*
 * Folder categories from Program to ProjectTemplates, numbered implicitly 0 to 8.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
public enum FolderKind
{
    Program, Layouts, Widgets, Boilerplate, Projects, Variants, ArticleGroups, InjectedLayout ,ProjectTemplates
}
