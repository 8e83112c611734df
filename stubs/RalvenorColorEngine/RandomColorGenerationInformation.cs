// Stand-in for the maker's colour engine (not served): what RandomColorGenerator makes: Count colours, the first at MainAngle on the colour wheel, each next one DeltaAngle further, with the given saturation and lightness (percent).
namespace RalvenorColorEngine
{
    public class RandomColorGenerationInformation
    {
        public int Count { get; set; } = 1;
        public RandomColorGenerationRange MainAngle { get; } = new RandomColorGenerationRange(0, 360, 0);
        public RandomColorGenerationRange DeltaAngle { get; } = new RandomColorGenerationRange(0, 180, 30);
        public RandomColorGenerationRange Saturation { get; } = new RandomColorGenerationRange(20, 100, 60);
        public RandomColorGenerationRange Light { get; } = new RandomColorGenerationRange(20, 80, 50);
    }
}
