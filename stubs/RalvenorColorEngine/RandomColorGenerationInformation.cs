// Stands in for the maker's colour engine (not served): what the random colour generator makes.
namespace RalvenorColorEngine
{
    public class RandomColorGenerationInformation
    {
        public int Count { get; set; } = 1;

        /// <summary>The hue of the first colour, in degrees.</summary>
        public RandomColorGenerationRange MainAngle { get; } = new RandomColorGenerationRange(0, 360);

        /// <summary>The step in degrees from one colour's hue to the next.</summary>
        public RandomColorGenerationRange DeltaAngle { get; } = new RandomColorGenerationRange(15, 60);

        /// <summary>Saturation in percent.</summary>
        public RandomColorGenerationRange Saturation { get; } = new RandomColorGenerationRange(30, 90);

        /// <summary>Lightness in percent.</summary>
        public RandomColorGenerationRange Light { get; } = new RandomColorGenerationRange(30, 70);
    }
}
