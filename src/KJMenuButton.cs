using UnityEngine;
using UnityEngine.UI;

namespace KJUtil {

	/// <summary>
	/// A labelled button. An empty label means no button: Calibrate hides it.
	/// </summary>
	public class KJMenuButton : MonoBehaviour {

		public string label;
		public bool sideLabel;
		public bool hasPrice;

		// the Text showing the label; the first Text in its children when not set
		[SerializeField]
		private Text labelField;

		private KJButtonCore _ButtonCore;
		public KJButtonCore ButtonCore {
			get {
				if(_ButtonCore == null) {
					_ButtonCore = GetComponent<KJButtonCore>();
				}
				return _ButtonCore;
			}
		}

		public void Calibrate() {
			if(string.IsNullOrEmpty(label)) {
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);

			if(labelField == null) {
				labelField = GetComponentInChildren<Text>();
			}
			labelField.text = label;
		}
	}
}
