using System;

namespace PELRIMEX
{
	/// <summary>
	/// Number helpers.
	/// </summary>
	public static class N
	{
		/// <summary>
		/// Half the difference of a and b, to centre the smaller one on the bigger.
		/// </summary>
		public static int SplitDif(int a, int b) => Math.Abs(a - b) / 2;
		/// <summary>
		/// value times factor, rounded to an int: 0.7 times 100 gives 70.
		/// </summary>
		public static int X(double value, double factor) => (int)Math.Round(value * factor);
		/// <summary>
		/// value kept within min..max.
		/// </summary>
		public static int Get(int value, int min, int max) => value < min ? min : value > max ? max : value;
		/// <summary>
		/// value, or def when value is outside min..max.
		/// </summary>
		public static int Get(int value, int min, int max, int def) => value < min || value > max ? def : value;
	}
}
