// Stand-in for the maker's Ralvenor.VoyagerLibrary: a pair whose text is its first item (for lists and combo boxes).
namespace Ralvenor.VoyagerLibrary.Common.Collections
{
    using System;

    public class MyTuple<T1, T2> : Tuple<T1, T2>
    {
        public MyTuple(T1 item1, T2 item2)
            : base(item1, item2)
        {
        }

        public override string ToString() => $"{Item1}";
    }
}
