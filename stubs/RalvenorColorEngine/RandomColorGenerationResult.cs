// Stand-in for the maker's colour engine (not served): the colours of one generation, in order.
using System.Collections.Generic;
using System.Drawing;

namespace RalvenorColorEngine
{
    public class RandomColorGenerationResult
    {
        public List<Color> Colors { get; } = new List<Color>();
    }
}
