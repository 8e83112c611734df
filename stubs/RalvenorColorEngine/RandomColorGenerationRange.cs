// Stands in for the maker's colour engine (not served): one channel's range for the random colour generator.
namespace RalvenorColorEngine
{
    public class RandomColorGenerationRange
    {
        public RandomColorGenerationRange(int lower, int upper)
        {
            Lower = lower;
            Upper = upper;
        }

        /// <summary>With Randomize a value between Lower and Upper is drawn; else the middle of the two is taken.</summary>
        public bool Randomize { get; set; }
        public int Lower { get; set; }
        public int Upper { get; set; }
    }
}
