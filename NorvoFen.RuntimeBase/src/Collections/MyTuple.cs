/*
 * Two-value tuple whose ToString shows only Item1, while the debugger display shows both items as
 * "Item1 = Item2".
 */
using System;
using System.Diagnostics;

namespace NorvoFen.RuntimeBase.Collections
{
    [DebuggerDisplay( "{Item1} = {Item2}" )]
    public class MyTuple<T1, T2> : Tuple<T1, T2>
    {
        public MyTuple( T1 item1, T2 item2 )
            : base( item1, item2 )
        {
        }

        public override string ToString()
        {
            return $"{Item1}";
        }
    }
}
