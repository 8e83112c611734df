/*
 * A read-write holder for a single address string.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{    
    public interface IWwwAddressHolder
    {             
        string WwwAddress
        {
            get;set;
        }
    }
}
