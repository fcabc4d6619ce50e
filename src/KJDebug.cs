/*
 * Holds the static flag that gates KJ.Debug logging, together with a serializable debug profile.
 */
using UnityEngine;

public class KJDebug : KJSingleton<KJDebug> {

	[System.Serializable]
	public class DebugProfile {
	}

	private static bool _IsActive;
	public static bool IsActive {
		get { return _IsActive; }
		set { _IsActive = value; }
	}

	public DebugProfile debugProfile;
}
