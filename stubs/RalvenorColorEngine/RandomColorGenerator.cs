// Stand-in for the maker's colour engine (not served): makes a row of colours round the colour wheel (HSL), the channels that are to be randomized drawn between their bounds.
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
            var mainAngle = pick(information.MainAngle);
            var deltaAngle = pick(information.DeltaAngle);
            var saturation = pick(information.Saturation);
            var light = pick(information.Light);

            for (var i = 0; i < information.Count; i++)
            {
                var hue = (mainAngle + i * deltaAngle) % 360;
                result.Colors.Add(new HslColor(hue, saturation, light).ToColor());
            }
            return result;
        }

        private int pick(RandomColorGenerationRange range)
        {
            return range.Randomize ? _random.Next(Math.Min(range.Lower, range.Upper), Math.Max(range.Lower, range.Upper) + 1) : range.Value;
        }
    }
}
