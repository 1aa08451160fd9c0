using System;
using System.Globalization;

public static class MathUtility
{
	/// <summary>
	/// Reads a number written in config and event tables, e.g. "0.5", whatever the system culture.
	/// </summary>
	public static float Parse(string value)
	{
		return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Cuts the value towards zero to 1/precision steps, keeping the sign: 1.27 with 10 gives 1.2,
	/// -1.27 gives -1.2. Works in decimal, so 0.3f stays 0.3 and is not cut to 0.2.
	/// </summary>
	public static float UnsignedToFloor(float value, float precision)
	{
		var p = (decimal) precision;
		return (float) (Math.Truncate(value.ToDecimalSafe() * p) / p);
	}

	/// <summary>
	/// Rounds to the nearest multiple of step, halves away from zero: 385 with 10 gives 390.
	/// </summary>
	public static int RoundInt(int value, int step)
	{
		return (int) Math.Round(value / (double) step, MidpointRounding.AwayFromZero) * step;
	}

	/// <summary>
	/// NaN gives 0; values beyond the decimal range, infinities included, give its bounds.
	/// </summary>
	public static decimal ToDecimalSafe(this float value)
	{
		if (float.IsNaN(value)) return 0m;
		if (value >= (float) decimal.MaxValue) return decimal.MaxValue;
		if (value <= (float) decimal.MinValue) return decimal.MinValue;
		return (decimal) value;
	}
}
