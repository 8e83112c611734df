/*
 * Returns a random whole number whose range depends on the argument count. No arguments give a
 * percentage from 0 to 100. One argument gives a value from 0 up to, but not including, that
 * bound. Two give a value from the first up to, but not including, the second. Each call creates
 * its own Random instance.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Functions
{
    using System;

    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Scripting.Tools;

    internal class RandomFunction : FunctionBase
    {
        #region Methods

        public override object Calculate(params object[] arguments)
        {
            Guard.ExpectMaxArguments(2, arguments.Length, this);

            // Random.Next excludes its upper bound, hence the + 1 so that 100 itself can be
            // returned.
            if (arguments.Length == 0)
            {
                // returns a value between 0 and 100
                return new Number(new Random().Next(0, 100 + 1), UnitType.Percentage);
            }
            else if (arguments.Length == 1)
            {
                Guard.ExpectNumber(
                    arguments[0], 
                    this, 
                    UnitType.Pixel, 
                    UnitType.None, 
                    UnitType.Deg, 
                    UnitType.Percentage);

                Number first = NumberTools.ToNumber(arguments[0]);
                // The cast drops any fraction, so 5.9 becomes 5 and results run from 0 to 4 in the
                // argument's unit. A negative bound makes Random.Next throw.
                int max = (int)first.Value;

                return new Number(new Random().Next(max), first.Type);
            }
            else
            {
                Guard.ExpectNumber(
                    arguments[0], 
                    this, 
                    UnitType.Pixel, 
                    UnitType.None, 
                    UnitType.Deg, 
                    UnitType.Percentage);
                Guard.ExpectNumber(
                    arguments[1], 
                    this, 
                    UnitType.Pixel, 
                    UnitType.None, 
                    UnitType.Deg, 
                    UnitType.Percentage);

                Number first = NumberTools.ToNumber(arguments[0]);
                int min = (int)first.Value;
                Number second = NumberTools.ToNumber(arguments[1]);
                int max = (int)second.Value;

                // The result takes the second argument's unit, so (10, 20px) gives 10px to 19px.
                // If min exceeds max, Random.Next throws.
                return new Number(new Random().Next(min, max), second.Type);
            }
        }

        #endregion
    }
}
