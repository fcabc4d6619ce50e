/*
 * Fills a shared popup prefab with a header, a body and two buttons, then shows it through
 * KJPopUp. Awake finds the two buttons through their proxies' linked objects when the prefab is
 * instantiated, so the setters work on a new instance. Deploy loads the prefab by name from the
 * Popup resources folder.
 */
using UnityEngine;
using UnityEngine.UI;
using KJUtil;

public class KJTemplatePopup : KJPopUpContent {
	[SerializeField] private Text       headerField;
	[SerializeField] private Text       bodyField;

	[SerializeField] private KJUIProxy      buttonProxy1;
	[SerializeField] private KJUIProxy      buttonProxy2;

	private KJMenuButton button1;
	private KJMenuButton button2;

	private void Awake() {
		button1 = buttonProxy1.linkedObject.GetComponent<KJMenuButton>();
		button2 = buttonProxy2.linkedObject.GetComponent<KJMenuButton>();
	}

	// Common Usage

	/// <summary>
	/// Deploy a template prefab.
	/// </summary>
	public static KJTemplatePopup Deploy(string header, string body, string button1 = "", KJ.VoidDelegate onPress1 = null, string button2 = "", KJ.VoidDelegate onPress2 = null) {
		// This loads "Popup/KJTemplatePopup", instantiates it and calls Initialize before the text
		// and buttons are set.
		KJTemplatePopup content = KJPopUp.GetNew<KJTemplatePopup>("KJTemplatePopup");
		content.SetText(header, body);
		content.SetButton1(button1, onPress1);
		content.SetButton2(button2, onPress2);
		// The popup host opens the popup layer if no content is showing, or otherwise swaps this
		// content in for the current one.
		KJPopUp.Deploy(content);

		return content;
	}

	/// <summary>
	/// Set the header and body text.
	/// </summary>
	public void SetText(string header, string body) {
		headerField.text = header;
		bodyField.text = body;
	}

	/// <summary>
	/// Set the options.
	/// </summary>
	public void SetButton1(string title, KJ.VoidDelegate onPress) {
		button1.label = title;
		button1.sideLabel = false;
		button1.hasPrice = false;
		button1.Calibrate();
		button1.ButtonCore.SetActionDelegate(onPress);
	}

	/// <summary>
	/// Set the options.
	/// </summary>
	public void SetButton2(string title, KJ.VoidDelegate onPress) {
		button2.label = title;
		button2.sideLabel = false;
		button2.hasPrice = false;
		button2.Calibrate();
		button2.ButtonCore.SetActionDelegate(onPress);
	}
}
