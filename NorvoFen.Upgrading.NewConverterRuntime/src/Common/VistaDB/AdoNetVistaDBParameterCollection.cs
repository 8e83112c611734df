using Ralvenor.VoyagerLibrary.Data.Base;
using VistaDB.Provider;
using System.Data.Common;

namespace NorvoFen.Upgrading.NewConverterRuntime.Common.VistaDB
{
    /// <summary>
    /// Diese Auflistung dient dazu parametrisierte Abfragen/SQL-Befehle zu unterstützen.
    /// </summary>
    /// <remarks>
    /// Hierfür stehen die Indexer zur Verfügung.
    /// </remarks>
    /// <seealso cref="AdoNetVistaDBQuerier"/>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AdoNetVistaDBParameterCollection : AdoNetBaseParameterCollection<VistaDBParameter>
    {
        /// <summary>
        /// Erstellet eine neue Auflistung, die als Inhalt nur ein VistaDBParameter-Array hat.
        /// </summary>
        public AdoNetVistaDBParameterCollection()
        {
        }

        /// <summary>
        /// Erstellet eine neue Auflistung die als Inhalt nur einen DbParameter-Array hat.
        /// Im Konstruktor wird aber automatisch der Typ nach VistaDBParameter konvertiert.
        /// Übergibt man also ein DbParameter[]-Array mit Instanzen des Typs SqlParameter, dann erhält man
        /// nach dem Konstruktorenaufruf dennoch eine VistaDBParameter-Auflistung.
        /// </summary>
        /// <param name="parameters">Auflistung an VistaDBparametern, die in der Auflistung verwendet werden sollen.</param>
        public AdoNetVistaDBParameterCollection(params DbParameter[] parameters)
            : base(parameters)
        {
        }
    }
}
