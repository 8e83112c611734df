// Stands in for the maker's colour engine (not served): the colours the random colour generator made.
using System.Collections.Generic;
using System.Drawing;

namespace RalvenorColorEngine
{
    public class RandomColorGenerationResult
    {
        public List<Color> Colors { get; } = new List<Color>();
    }
}
