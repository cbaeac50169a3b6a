namespace AlbeRex
{
	using System;
	using System.Globalization;

	public static class MathUtils
	{
		/// <summary>
		/// A ratio as a percentage string: 0.255 with rounding 1 gives "25.5%". Rounding is the number of
		/// decimal places kept (half away from zero); trailing zeros are dropped.
		/// </summary>
		public static string ConvertPercentageStyle(double d, int rounding)
		{
			if (rounding < 0) rounding = 0;
			if (rounding > 15) rounding = 15;
			double percent = Math.Round(d * 100d, rounding, MidpointRounding.AwayFromZero);
			return percent.ToString(CultureInfo.InvariantCulture) + "%";
		}

		public static string ConvertPercentageStyle(float f, int rounding)
		{
			// Through its shortest text so that 0.1f stays 0.1 and not 0.100000001.
			return ConvertPercentageStyle(double.Parse(f.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), rounding);
		}
	}
}
