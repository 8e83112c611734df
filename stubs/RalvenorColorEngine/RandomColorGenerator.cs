// Stands in for the maker's colour engine (not served): makes a set of colours around the colour wheel,
// hue after hue by the delta angle, each with a saturation and lightness from the given ranges.
using System;
using RalvenorColorEngine.Colors;

namespace RalvenorColorEngine
{
    public class RandomColorGenerator
    {
        private readonly Random _random = new Random();

        public RandomColorGenerationResult GenerateColors(RandomColorGenerationInformation information)
        {
            var result = new RandomColorGenerationResult();
            var hue = pick(information.MainAngle);
            var delta = pick(information.DeltaAngle);
            for (var i = 0; i < information.Count; i++)
            {
                var color = new HslColor((hue + i * delta) % 360, pick(information.Saturation), pick(information.Light));
                result.Colors.Add(color.ToColor());
            }

            return result;
        }

        private int pick(RandomColorGenerationRange range) =>
            range.Randomize ? _random.Next(Math.Min(range.Lower, range.Upper), Math.Max(range.Lower, range.Upper) + 1) : (range.Lower + range.Upper) / 2;
    }
}
