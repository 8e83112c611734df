/*
 * Sets IsSelectable on each template and returns the templates reordered: unprotected ones first
 * in input order, then protected ones sorted by name.
 */
#nullable enable
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core
{
    internal static class ProjectTemplateHelper
    {
        internal static IEnumerable<ProjectTemplate> MarkIfSelectable(IList<ProjectTemplate>? projectTemplates)
        {
            if (projectTemplates != null)
            {
                // The method works on a copy, so the caller's list is not reordered.
                var projectTemplateList = new List<ProjectTemplate>(projectTemplates);
                var selectable = new List<ProjectTemplate>();
                var notSelectable = new List<ProjectTemplate>();

                foreach (var x in projectTemplateList)
                {
                    if (x.Configuration.IsProtected)
                    {
                        x.Configuration.IsSelectable = false;
                        notSelectable.Add(x);
                    }
                    else
                    {
                        x.Configuration.IsSelectable = true;
                        selectable.Add(x);
                    }
                }

                // Sort uses ProjectTemplate's ordinal comparison of Name, while the selectable
                // group keeps its input order.
                notSelectable.Sort();

                // Protected templates, marked false above, are set to true here. On return every
                // template has IsSelectable true, and only the ordering separates the two groups.
                foreach (var projectTemplate in notSelectable)
                {
                    projectTemplate.Configuration.IsSelectable = true;
                }

                var result = new List<ProjectTemplate>();
                result.AddRange(selectable);
                result.AddRange(notSelectable);

                return result.ToArray();
            }

            // A null input yields an empty array.
            return [];
        }
    }
}
