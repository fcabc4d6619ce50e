/*
 * Converts between Color32 and six-digit uppercase RGB hex with no '#' and no alpha. HexToColor
 * reads the first six characters and sets alpha to 255, so "FF8000" maps to (255, 128, 0).
 */
using UnityEngine;

public class KJColor {
	public static string ColorToHex(Color32 color) {
		string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return hex;
	}

	public static Color HexToColor(string hex) {
		byte red = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte green = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte blue = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(red, green, blue, 255);
	}
}
