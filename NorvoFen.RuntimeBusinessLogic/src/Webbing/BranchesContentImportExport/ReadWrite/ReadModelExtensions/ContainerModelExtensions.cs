/*
 * Creates a project-level WebContainer from an imported ContainerModel. It copies order position
 * and area name, then merges the model's Values and DynamicSettings pairs into the container's
 * dictionaries.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using MoreLinq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions;

internal static class ContainerModelExtensions
{
    public static WebContainer ToContainer(this ContainerModel model, WebProject project)
    {
        var container = new WebContainer(project)
        {
            OrderPosition = model.OrderPosition,
            AreaName = model.AreaName
        };
        // Null sequences are skipped, and a repeated key keeps the value of its last pair.
        model.Values?.ForEach(cm => container.Values[cm.Item1] = cm.Item2);
        model.DynamicSettings?.ForEach(cm => container.DynamicSettings[cm.Item1] = cm.Item2);
        return container;
    }
}
