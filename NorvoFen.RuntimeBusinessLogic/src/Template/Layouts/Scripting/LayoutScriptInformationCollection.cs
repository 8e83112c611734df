/*
 * Builds the table that formulas resolve item IDs against. It holds one entry per configuration
 * item of the given visibility, in Configuration.GetAllItems order, each paired with the matching
 * user item definition. A null layout leaves the collection empty. GetItemByUniqueID scans the
 * entries linearly.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting
{
    public class LayoutScriptInformationCollection : List<LayoutScriptInformation>
    {
        private readonly Layout _layout;
        private readonly LayoutElementVisibility _visibility;

        public LayoutScriptInformationCollection( Layout layout, LayoutElementVisibility visibility )
        {
            _layout = layout;
            _visibility = visibility;

            if( _layout != null )
            {
                // Called before UserItemDefinitions is read, so each pairing below uses the
                // definitions as they stand after that call.
                _layout.ApplyChangesToUserItemDefinitions();
                LayoutUserItemDefinitionCollection userItemDefs = _layout.UserItemDefinitions;

                foreach( LayoutConfigurationItem configItem in _layout.Configuration.GetAllItems( visibility, false ) )
                {
                    Add( new LayoutScriptInformation
                             {
                                 LayoutConfigItem = configItem,
                                 LayoutUserItem = userItemDefs[ configItem ]
                             } );
                }
            }
        }

        /// <summary>
        /// A null or empty ID returns null without scanning.
        /// </summary>
        public LayoutScriptInformation GetItemByUniqueID( string itemUniqueID )
        {
            if( !string.IsNullOrEmpty( itemUniqueID ) )
            {
                foreach( LayoutScriptInformation item in this )
                {
                    // The comparison is ordinal and ignores case, and the first match in list
                    // order wins.
                    if( string.Compare( item.LayoutConfigItem.UniqueID, itemUniqueID, System.StringComparison.OrdinalIgnoreCase ) == 0 )
                        return item;
                }
            }
            return null;
        }
    }
}
