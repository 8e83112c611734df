/*
 * Delegate type for value-changed events on layout user item definitions. Handlers receive the
 * sender and a LayoutUserItemDefinitionValueChangedEventArgs instance describing the change.
 */
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities.LayoutFolding;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Export;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Layouts
{
    public delegate void LayoutUserItemDefinitionValueChangedEventHandler( object sender, LayoutUserItemDefinitionValueChangedEventArgs args );
}
