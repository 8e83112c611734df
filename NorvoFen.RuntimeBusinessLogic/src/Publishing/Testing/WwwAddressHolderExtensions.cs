namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
using CommonInterfaces;

public static class WwwAddressHolderExtensions
{
    public static string? WwwAddressWithProtocol(this IWwwAddressHolder? wwwAddressHolder)
    {
        string? wwwAddress = wwwAddressHolder?.WwwAddress;

        // Null or empty addresses are returned as they are, without a scheme.
        if (!string.IsNullOrEmpty(wwwAddress))
        {
            if (!wwwAddress.StartsWith("http"))
            {
                wwwAddress = "http://" + wwwAddress;
            }
        }

        return wwwAddress;
    }
}
}
