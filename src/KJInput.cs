/*
 * Tracks a global input lock mode and answers whether a given object, or pop-ups, may receive
 * input under it. It also converts pointer positions into canvas reference units and holds shared
 * drag-and-drop state.
 */
using UnityEngine;
using UnityEngine.UI;

public class KJInput : KJSingleton<KJInput> {

	public enum LockMode { None, All, PopUp, Exception }
	private LockMode _lockMode;
	public LockMode lockMode { 
		get { return _lockMode; }
		set { _lockMode = value; }
	}

	private GameObject unlockedObject;

	public static void Lock() {
		Singleton.lockMode = LockMode.All;
	}
	public static void Unlock() {
		Singleton.lockMode = LockMode.None;
	}
	public static void LockForPopUp() {
		Singleton.lockMode = LockMode.PopUp;
	}
	public static void LockForSingle(GameObject targetObject) {
		Singleton.lockMode = LockMode.Exception;
		Singleton.unlockedObject = targetObject;
	}

	/// <summary>
	/// True for All and Exception, while None and PopUp leave pop-ups usable.
	/// </summary>
	public static bool IsLockedForPopUp {
		get {
			if(Singleton.lockMode != LockMode.None && Singleton.lockMode != LockMode.PopUp) {
				return true;
			} else {
				return false;
			}
		}
	}

	public static bool IsLocked {
		get {
			if(Singleton.lockMode != LockMode.None) {
				return true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Grants input when unlocked, to the single excepted object in Exception mode, and to pop-up
	/// callers in PopUp mode; All denies everything.
	/// </summary>
	public static bool IsUnlockedLockedFor(GameObject targetObject, bool isPopUp = false) {
		if(Singleton.lockMode == LockMode.None) {
			return true;
		}
		if(Singleton.lockMode == LockMode.Exception && targetObject == Singleton.unlockedObject) {
			return true;
		}
		if(Singleton.lockMode == LockMode.PopUp && isPopUp) {
			return true;
		}
		return false;
	}

	private static Vector2 screenRatio = Vector2.zero;
	private static Vector2 savedCanvasRatio = Vector2.zero;
	/// <summary>
	/// The ratio is reference size over screen size, so a 1080×1920 reference on a 540×960 screen
	/// gives (2, 2).
	/// </summary>
	public static Vector2 SetRatioForCanvas(CanvasScaler canvasScaler) {
		Vector2 canvasReferenceResolution = canvasScaler.referenceResolution;
		savedCanvasRatio = canvasReferenceResolution;
		screenRatio.x = canvasReferenceResolution.x/Screen.width;
		screenRatio.y = canvasReferenceResolution.y/Screen.height;
		return screenRatio;
	}

	/// <summary>
	/// Recomputes the ratio on every call; with the ratio above, a touch at (100, 200) maps to
	/// (200, 400).
	/// </summary>
	public static Vector2 GetActualTouchPosition(Vector2 point, CanvasScaler canvasScaler) {
		Vector2 ratio = SetRatioForCanvas(canvasScaler);
		return new Vector2(point.x * ratio.x, point.y * ratio.y);
	}

	public static bool IsPressing() {
		return Input.GetButton("Fire1");
	}

	public static Vector2 PointerPosition {
		get {
			// The first touch, when there is one, overrides the mouse position.
			Vector2 result = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if(Input.touchCount > 0) {
				Touch t = Input.touches[0];
				result.x = t.position.x;
				result.y = t.position.y;
			}
			return result;
		}
	}

	public static bool isDragging = false;
	public static KJButtonCore dragObject = null;
	public static bool dropConfirmed = false;

	/// <summary>
	/// A new drag clears dropConfirmed, but EndDrag leaves it as it is, so it can still be read
	/// after the drag ends.
	/// </summary>
	public static void StartDrag(KJButtonCore dragTarget) {
		isDragging = true;
		dropConfirmed = false;
		dragObject = dragTarget;
	}

	public static void EndDrag() {
		isDragging = false;
		dragObject = null;
	}
}
