/*
 * Parameter collection for VistaDB commands, typed to VistaDBParameter through the generic base;
 * one constructor starts empty, the other passes the given parameters to the base.
 */
using System.Data.Common;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Tools;
using VistaDB.Provider;

namespace NorvoFen.LegacyRuntimeBase.Data.VistaDB
{
    [ComVisible(false)]
    public class AdoNetVistaDBParameterCollection : AdoNetBaseParameterCollection<VistaDBParameter>
    {
        public AdoNetVistaDBParameterCollection()
        { }

        public AdoNetVistaDBParameterCollection(params DbParameter[] parameters) : base(parameters)
        { }
    }
}
