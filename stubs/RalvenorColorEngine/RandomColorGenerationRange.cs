// Stand-in for the maker's colour engine (not served): one channel of a random colour generation, a fixed value or a random one between Lower and Upper.
namespace RalvenorColorEngine
{
    public class RandomColorGenerationRange
    {
        public RandomColorGenerationRange(int lower, int upper, int value)
        {
            Lower = lower;
            Upper = upper;
            Value = value;
        }

        public bool Randomize { get; set; }
        public int Lower { get; set; }
        public int Upper { get; set; }
        public int Value { get; set; }
    }
}
