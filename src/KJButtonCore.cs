using UnityEngine;
using UnityEngine.UI;
using KJUtil;

/// <summary>
/// A button: polls the pointer every frame (as KJSwipe does). A press that begins inside its rect
/// presses its KJButtonAnimatorCore; the release activates it and calls the action delegate when the
/// pointer is still inside, else it just releases. It answers only while KJInput is unlocked for it.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class KJButtonCore : KJInteractable {

	[SerializeField]
	private CanvasScaler canvasScaler;

	private KJ.VoidDelegate actionDelegate;

	private KJButtonAnimatorCore _Animator;
	private KJButtonAnimatorCore Animator {
		get {
			if(_Animator == null) {
				_Animator = GetComponent<KJButtonAnimatorCore>();
			}
			return _Animator;
		}
	}

	private bool wasPressing;
	private bool isPressed;

	public void SetActionDelegate(KJ.VoidDelegate actionDelegate) {
		this.actionDelegate = actionDelegate;
	}

	private void Update() {
		bool pressing = KJInput.IsPressing();

		if(!KJInput.IsUnlockedLockedFor(gameObject, isPopUp)) {
			// locked: a press under way is dropped without acting
			if(isPressed) {
				Release(false);
			}
		} else if(pressing && !wasPressing) {
			if(IsInside(KJInput.PointerPosition)) {
				Press();
			}
		} else if(!pressing && isPressed) {
			Release(IsInside(KJInput.PointerPosition));
		}

		wasPressing = pressing;
	}

	private void Press() {
		isPressed = true;
		if(Animator != null) {
			Animator.ToPressed();
		}
	}

	private void Release(bool activate) {
		isPressed = false;
		if(!activate) {
			if(Animator != null) {
				Animator.ToReleased();
			}
			return;
		}

		if(Animator != null) {
			Animator.OnActivate();
		}
		if(actionDelegate != null) {
			actionDelegate();
		}
	}

	// Hit test as KJSwipe.SetScrollBound: the rect around transform.position, scaled by the canvas' scaleFactor,
	// pointer and bounds both in the CanvasScaler's reference resolution (screen pixels when there is none).
	private bool IsInside(Vector2 pointerPosition) {
		if(canvasScaler == null) {
			canvasScaler = FindObjectOfType<CanvasScaler>();
		}

		Vector2 point = pointerPosition;
		Vector2 screenRatio = Vector2.one;
		if(canvasScaler != null) {
			point = KJInput.GetActualTouchPosition(pointerPosition, canvasScaler);
			screenRatio = KJInput.SetRatioForCanvas(canvasScaler);
		}

		float canvasRatio = 1f;
		Canvas canvas = GetComponentInParent<Canvas>();
		if(canvas != null) {
			canvasRatio = canvas.scaleFactor;
		}

		RectTransform rt = GetComponent<RectTransform>();
		Vector3 center = transform.position;
		float halfWidth = rt.rect.width * canvasRatio * 0.5f;
		float halfHeight = rt.rect.height * canvasRatio * 0.5f;

		float topY = (center.y + halfHeight) * screenRatio.y;
		float botY = (center.y - halfHeight) * screenRatio.y;
		float leftX = (center.x - halfWidth) * screenRatio.x;
		float rightX = (center.x + halfWidth) * screenRatio.x;

		return point.x >= leftX && point.x <= rightX && point.y >= botY && point.y <= topY;
	}
}
