using UnityEngine;
using KJUtil;

/// <summary>
/// All popup must derive from this class. Exposes mode properties to
/// controller. Very important.
/// </summary>
public class KJPopUpContent : MonoBehaviour {

    #region Properties
    /// <summary>
    /// Anchored content is pushed onto the popup stack when left, and kept deactivated so Back can
    /// return to it.
    /// </summary>
    public bool isAnchor;
    /// <summary>
    /// Read when this content arrives while a popup is showing, and swaps it in without animation.
    /// </summary>
    public bool instantSwitch;

    public KJPopUp.AnimationType animationType;

    [SerializeField] private KJPopUp _PopUp;
    public KJPopUp PopUp {
        get{ return this._PopUp; }
        set{ this._PopUp = value; }
    }

    public bool isCommon            = true;

    /// <summary>
    /// Applied only when this content opens the popup.
    /// </summary>
    public float blackerAlpha       = 0.7f;
    #endregion

    /// <summary>
    /// Called when the menu is instantiated.
    /// </summary>
    public virtual void Initialize() {}

    /// <summary>
    /// Close the menu.
    /// </summary>
    public virtual void Close() {
        // Closes the whole popup. PopUp is set by LoadContent.
        PopUp._Close();
    }

    /// <summary>
    /// Called when the menu is fully onscreen.
    /// </summary>
    public virtual void OnContentLoaded() {}

    /// <summary>
    /// Called when the menu is no longer onscreen.
    /// </summary>
    public virtual void OnHide() {}

    /// <summary>
    /// Called before the menu is unloaded.
    /// </summary>
    public virtual void Terminate() {
        // Ensure that the menu is onscreen.
        gameObject.SetActive(true);

        // Halt all button processes.
        KJButtonAnimatorCore[] animators = gameObject.GetComponentsInChildren<KJButtonAnimatorCore>();

        // The object is activated first because GetComponentsInChildren skips inactive objects by
        // default, so a deactivated anchor would miss its animators.
        foreach(KJButtonAnimatorCore animator in animators) {
            animator.Terminate();
        }
    }
}
