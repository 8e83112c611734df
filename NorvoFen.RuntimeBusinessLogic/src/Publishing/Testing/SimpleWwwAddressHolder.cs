/*
 * Fixed, read-only IWwwAddressHolder: it returns the address given at construction, possibly null,
 * and throws when set through the interface.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
using System;

public sealed class SimpleWwwAddressHolder : IWwwAddressHolder
{
    private string? _wwwAddress;

    public SimpleWwwAddressHolder(string? wwwAddress)
    {
        _wwwAddress = wwwAddress;
    }

    string? IWwwAddressHolder.WwwAddress
    {
        get { return _wwwAddress; }
        set { throw new NotImplementedException("Setting WWW address is not supported by this class."); }
    }
}
}
