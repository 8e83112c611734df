// Stand-in for the maker's Ralvenor.EnterpriseLibrary (IDumpable): objects that write a text dump of themselves.
namespace Ralvenor.EnterpriseLibrary.Common
{
    public interface IDumpable
    {
        /// <summary>
        /// A textual description of the object, indented by <paramref name="indentLevel"/>;
        /// <paramref name="deep"/> includes contained objects and collections.
        /// </summary>
        string Dump(int indentLevel, bool deep);
    }
}
