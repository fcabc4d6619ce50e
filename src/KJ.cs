/*
 * Holds the delegate types and enums shared across the KJ code, along with a console logger. The
 * logger writes only while KJDebug.IsActive is set and wraps its text in a Unity rich-text colour
 * tag chosen from DColor.
 */
using UnityEngine;

public static class KJ {

	public delegate void VoidDelegate();
	public delegate void IntDelegate(int value);
	public delegate void FloatDelegate(float value);
	public delegate void SeqComDelegate(KJSequenceCommand command);
	public delegate float EaseDelegate(float start, float end, float value);

	public enum EaseType { Linear, In, Out, InOut, BackIn, BackOut, BounceOut, ElasticIn }

	public enum Axis { X, Y, Z, Scale }

	public enum DColor { Red, red, HexA, SooSoo }

	public static class Debug {

		public static void Log(string message, DColor color) {
			if(!KJDebug.IsActive) {
				return;
			}
			UnityEngine.Debug.Log(Colored(message, color));
		}

		public static void LogHeader(string header, string message, DColor color) {
			if(!KJDebug.IsActive) {
				return;
			}
			// Only the bracketed header is coloured; the message follows it uncoloured.
			UnityEngine.Debug.Log(Colored("[" + header + "] ", color) + message);
		}

		// Rich text colour tag, as Unity's console shows it.
		private static string Colored(string text, DColor color) {
			return "<color=" + HexOf(color) + ">" + text + "</color>";
		}

		private static string HexOf(DColor color) {
			switch(color) {
			case DColor.Red:
				return "#FF0000";
			case DColor.red:
				return "#FF6666";
			case DColor.HexA:
				return "#AAAAAA";
			case DColor.SooSoo:
				return "#66CCFF";
			default:
				// Any DColor value without a case here is shown in white.
				return "#FFFFFF";
			}
		}
	}
}
