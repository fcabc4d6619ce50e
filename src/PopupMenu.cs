/*
 * Fills a pop-up with a header, body text and four buttons, which the prefab holds behind proxy
 * objects that Awake resolves once. Deploy gets an instance from KJPopUp.GetNew, sets the text and
 * each button's title and action, then hands it to KJPopUp.Deploy.
 */
using UnityEngine;
using UnityEngine.UI;
using KJUtil;

public class PopupMenu : KJPopUpContent {
    [SerializeField]
    Text headerField;
    [SerializeField]
    Text bodyField;

    [SerializeField]
    KJUIProxy buttonProxy1;
    [SerializeField]
    KJUIProxy buttonProxy2;
    [SerializeField]
    KJUIProxy buttonProxy3;
    [SerializeField]
    KJUIProxy buttonProxy4;

    KJMenuButton button1;
    KJMenuButton button2;
    KJMenuButton button3;
    KJMenuButton button4;

    void Awake() {
        // Each proxy's linkedObject must carry a KJMenuButton, since SetButton uses the result
        // without a check.
        button1 = buttonProxy1.linkedObject.GetComponent<KJMenuButton>();
        button2 = buttonProxy2.linkedObject.GetComponent<KJMenuButton>();
        button3 = buttonProxy3.linkedObject.GetComponent<KJMenuButton>();
        button4 = buttonProxy4.linkedObject.GetComponent<KJMenuButton>();
    }

    // An empty title hides its button.
    public static PopupMenu Deploy(string header, string body,
        string title1, KJ.VoidDelegate onPress1,
        string title2, KJ.VoidDelegate onPress2,
        string title3, KJ.VoidDelegate onPress3,
        string title4, KJ.VoidDelegate onPress4) {
        // The button fields are read right after, so Awake must have set them before GetNew
        // returns.
        PopupMenu content = KJPopUp.GetNew<PopupMenu>("PopupMenu");
        content.SetText(header, body);
        SetButton(content.button1, title1, onPress1);
        SetButton(content.button2, title2, onPress2);
        SetButton(content.button3, title3, onPress3);
        SetButton(content.button4, title4, onPress4);
        KJPopUp.Deploy(content);

        return content;
    }

    public void SetText(string header, string body) {
        headerField.text = header;
        bodyField.text = body;
    }

    static void SetButton(KJMenuButton button, string title, KJ.VoidDelegate onPress) {
        button.label = title;
        button.sideLabel = false;
        button.hasPrice = false;
        button.Calibrate();
        button.ButtonCore.SetActionDelegate(onPress);
    }
}
