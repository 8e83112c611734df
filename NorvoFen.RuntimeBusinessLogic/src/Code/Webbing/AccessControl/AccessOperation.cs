using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl {
/// <summary>
/// Represents an operation which is commonly done on objects of the content management system. 
/// </summary>
public class AccessOperation {

#region Static Members

    /// <summary>The operation create object.</summary>
    public static readonly AccessOperation Create = new AccessOperation("create");

    /// <summary>The operation edit object.</summary>
    public static readonly AccessOperation Edit = new AccessOperation("edit");

    /// <summary>The operation delete object.</summary>
    public static readonly AccessOperation Delete = new AccessOperation("delete");

    /// <summary>The operation release object.</summary>
    public static readonly AccessOperation Release = new AccessOperation("release");

    /// <summary>The operation read object (without editing).</summary>
    public static readonly AccessOperation Read = new AccessOperation("read");

#endregion

#region Constructor

    /// <summary>Initializes a new instance of the AccessOperation class. Only used with the predefined static instances.</summary>
    /// <param name="type">The name of the operation (type).</param>
    protected AccessOperation(string type) {
        // Protected, so outside derived types only the five static instances exist and operations
        // can be compared by reference.
        Type = type;
    }
#endregion

#region Properties

    /// <summary>Gets the operation (type), e.g. "create".</summary>
    public string Type { get; private set; }

#endregion
}
} // end of namespace
