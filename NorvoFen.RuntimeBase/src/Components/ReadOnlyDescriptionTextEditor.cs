/*
 * UITypeEditor that shows a ReadOnlyDescription in a modal message box and returns the value
 * unchanged. The box is shown by the first IReadOnlyDescriptionDisplayer implementation found
 * among the types of every loaded assembly, created with Activator.CreateInstance. If no such type
 * exists, an exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using NorvoFen.RuntimeBase.App;

namespace NorvoFen.RuntimeBase.Components
{
    public class ReadOnlyDescriptionTextEditor : UITypeEditor
    {
        public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
        {
            var descr = ( ReadOnlyDescription )value;
            // A null value shows empty strings, while a value of any other type fails at the cast
            // above.
            findDisplayerInstance().ShowDescriptionMessageBox( descr?.Text ?? string.Empty, descr?.Title ?? string.Empty );

            return descr;
        }

        private static IReadOnlyDescriptionDisplayer findDisplayerInstance()
        {
            // The scan yields lazily, so FirstOrDefault creates only one instance and stops
            // searching at the first match.
            var displayerInstance = GetInstancesOfImplementingTypes<IReadOnlyDescriptionDisplayer>().FirstOrDefault();
            if ( displayerInstance == null )
            {
                throw new ZpRuntimeBaseException( "Keine Instanzen vom Typ 'IReadOnlyDescriptionDisplayer' gefunden." );
            }

            return displayerInstance;
        }

        private static IEnumerable<T> GetInstancesOfImplementingTypes<T>()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var targetType = typeof( T );

            foreach ( var assembly in assemblies )
            {
                Type[] types = assembly.GetTypes();
                foreach ( var type in types )
                {
                    if ( type.IsInterface || type.IsAbstract )
                    {
                        continue;
                    }

                    if ( !type.GetInterfaces().Any( iface => iface == targetType ) )
                    {
                        continue;
                    }

                    // Needs a public parameterless constructor on the implementing type.
                    yield return ( T )Activator.CreateInstance( type );
                }
            }
        }

        public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext? context )
        {
            // Modal makes the property grid offer a button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override bool GetPaintValueSupported( ITypeDescriptorContext? context )
        {
            // No preview of the value is painted next to it.
            return false;
        }
    }
}
