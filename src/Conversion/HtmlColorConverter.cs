using System;
using System.Drawing;
using System.Globalization;

namespace Evberen.XO.Utility.Conversion
{
	/// <summary>
	/// Darstellung von Farben als HTML-Farben.
	/// </summary>
	public class HtmlColorConverter
	{
		private HtmlColorConverter
			()
		{
		}

		/// <summary>
		/// Übersetzt Farben in HTML-Kürzel.
		/// </summary>
		/// <param name="color"></param>
		/// <returns></returns>
		public static string TransformToHtml
			(Color color)
		{
            try
			{
				// Each channel is written as two lowercase hex digits and alpha is dropped, so
				// Color.FromArgb(255, 10, 200) gives "#ff0ac8".
				return "#" +
					String.Format("{0:x2}", color.R) +
					String.Format("{0:x2}", color.G) +
					String.Format("{0:x2}", color.B);
			}
			catch ( Exception )
			{
				// Unbekannte HTML-Farben
			}

			// The grey fallback here matches Color.Gray, which TransformToColor returns for
			// unparsable input.
			return "#808080";
		}

		/// <summary>
		/// Übersetzt HTML-Kürzel in Farben.
		/// </summary>
		/// <param name="hexColor"></param>
		/// <returns></returns>
		public static Color TransformToColor
			(string hexColor)
		{
			try
			{
                // Input without a leading '#' is treated as a known colour name such as "Red"; an
                // unknown name does not reach the catch below.
                if (hexColor.StartsWith("#") == false)
                {
                    // Wenn die Farbe bereits passend ist -> verwende diese.
                    return Color.FromName(hexColor);
                }

				// HexCodes
				string hex = hexColor;
				// Every '#' is removed, so at least six hex digits must follow; fewer throw and
				// give Color.Gray, and digits beyond six are ignored.
				hex = hex.Replace("#", "");

				int r = int.Parse(hex.Substring(0, 2), NumberStyles.AllowHexSpecifier);
				int g = int.Parse(hex.Substring(2, 2), NumberStyles.AllowHexSpecifier);
				int b = int.Parse(hex.Substring(4, 2), NumberStyles.AllowHexSpecifier);

				// The result is always fully opaque, because no alpha is read from the string.
				return Color.FromArgb(r, g, b);
			}
			catch ( Exception )
			{
				// Unbekannte HTML-Farben
            }

            return Color.Gray;
		}
	}
}
