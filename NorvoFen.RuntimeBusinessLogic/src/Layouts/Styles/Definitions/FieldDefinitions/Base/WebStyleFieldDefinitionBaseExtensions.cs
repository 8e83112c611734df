/*
 * Flattens a tree of style field definitions into one list that is built in full before it is
 * returned, walking each field's children recursively through GetChildren.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;

public static class WebStyleFieldDefinitionBaseExtensions
{
    public static IEnumerable<WebStyleFieldDefinitionBase> GetAllFlat(this IEnumerable<WebStyleFieldDefinitionBase> collection)
    {
        List<WebStyleFieldDefinitionBase> result = new List<WebStyleFieldDefinitionBase>();
        foreach (WebStyleFieldDefinitionBase field in collection)
        {
            result.Add(field);
            // Children follow their parent, so a field A with children B and C yields A, B, C.
            result.AddRange(field.GetChildren().GetAllFlat());
        }

        return result;
    }
}
