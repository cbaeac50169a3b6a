/*
 * Scales random.NextDouble() from minValue up by the width of the range; for example, 0.25 with a
 * range from 2 to 6 gives 0.25 * 4 + 2 = 3.
 */
namespace Welbetia.Extensions
{
    public static class WelbetiaRandomExtensions
    {
        public static double Range(this IRandom random, double minValue, double maxValue)
        {
            return random.NextDouble() * (maxValue - minValue) + minValue;
        }
    }
}
