/*
 * Extension that turns a string into a repeatable pseudo-random Color and caches it in a static
 * dictionary, so later calls with the same string return the stored color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Belmera.Utils
{
	public static class ColorHash
	{
		#region Private fields

		private static readonly Dictionary<string, Color> ColorsHashDictionary = new Dictionary<string, Color>();

		#endregion

		#region Public methods

		public static Color GetHashColor(this string inputString)
		{
			if (ColorsHashDictionary.ContainsKey(inputString))
				return ColorsHashDictionary[inputString];

			// char.GetNumericValue gives a digit's value and -1 for non-numeric characters, so
			// "a1" sums to 0.
			var numericSum = inputString.Select((t, i) => char.GetNumericValue(inputString, i)).Sum();

			var decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

			// PadLeft keeps Substring(6) in range; if the sum is -1, Sin(0) prints "0", pads to
			// "0000000" and gives red 0.
			var r = float.Parse("0" + decimalSeparator + Math.Sin(numericSum + 1).ToString().PadLeft(7, '0').Substring(6));
			var g = float.Parse("0" + decimalSeparator + Math.Sin(numericSum + 2).ToString().PadLeft(7, '0').Substring(6));
			var b = float.Parse("0" + decimalSeparator + Math.Sin(numericSum + 3).ToString().PadLeft(7, '0').Substring(6));

			ColorsHashDictionary.Add(inputString, new Color(r, g, b));

			return ColorsHashDictionary[inputString];
		}

		#endregion
	}
}
