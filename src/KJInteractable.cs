using UnityEngine;

namespace KJUtil {

	/// <summary>
	/// A component that takes input. isPopUp marks it as part of a popup, so it still answers
	/// while the input is locked for popups (KJPopUp.UnlockPopupInput sets it).
	/// </summary>
	public class KJInteractable : MonoBehaviour {

		/// <summary>
		/// False by default, so a new component is not counted as part of a popup.
		/// </summary>
		public bool isPopUp;
	}
}
