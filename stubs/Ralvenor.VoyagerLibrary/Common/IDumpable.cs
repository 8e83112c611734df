// Stand-in for the maker's Ralvenor.VoyagerLibrary: an object that can write its state as text (for logs).
namespace Ralvenor.VoyagerLibrary.Common
{
    public interface IDumpable
    {
        string Dump();

        string Dump(int indentLevel, bool deep);
    }
}
