// Stand-in for the maker's Ralvenor.EnterpriseLibrary (Pair): two values kept together.
namespace Ralvenor.EnterpriseLibrary.Common.Collections
{
    /// <summary>
    /// Two values; Name and Value are the same two values under the names that name/value lists
    /// use.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; set; }

        public TSecond Second { get; set; }

        public TFirst Name
        {
            get { return First; }
            set { First = value; }
        }

        public TSecond Value
        {
            get { return Second; }
            set { Second = value; }
        }
    }
}
