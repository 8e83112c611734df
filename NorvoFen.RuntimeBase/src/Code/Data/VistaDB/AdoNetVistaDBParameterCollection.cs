using System.Data.Common;
using System.Runtime.InteropServices;
using VistaDB.Provider;
using Zeta.EnterpriseLibrary.Data.Base;

namespace NorvoFen.RuntimeBase.Code.Data.VistaDB {
    /// <summary>
    /// Represents a collection of parameters relevant to a database command.
    /// </summary>
    [ComVisible(false)]
    public class AdoNetVistaDBParameterCollection :
        AdoNetBaseParameterCollection<VistaDBParameter> {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBParameterCollection"/> class.
        /// </summary>
        public AdoNetVistaDBParameterCollection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetVistaDBParameterCollection"/> class using the specified array of parameters.
        /// </summary>
        /// <param name="parameters">Parameters to refer</param>
        public AdoNetVistaDBParameterCollection(params DbParameter[] parameters) : base(parameters) { }
    }
}
