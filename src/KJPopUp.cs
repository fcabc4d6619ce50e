using UnityEngine;
using System.Collections.Generic;
using KJUtil;

/// <summary>
/// A singleton that hosts every KJPopUpContent. Contains built-in 
/// UI elements and animations common to all popups.
/// </summary>
public class KJPopUp : MonoBehaviour {
    /// <summary>
    /// Default defers to defaultAnimationType (ScaleBack after OnInitialize). It is resolved per
    /// content in CalibrateAnimationType, and each other value picks a matching in/out pair.
    /// </summary>
    public enum AnimationType {
        Default,
        None,
        UpSimple,
        ScaleBack,
        ScaleSimple
    }

    #region Elements
    // Main UI Elements
    [SerializeField] private GameObject     contentPanel;               // Panel containing menu elements
    [SerializeField] private GameObject     waitPanel;

    [SerializeField] private GameObject     contentblacker;             // Background of the menu
    [SerializeField] private GameObject     waitBlacker;

    [SerializeField] private GameObject     contentHolder;              // Holds the menu content
    [SerializeField] private GameObject     waitHolder;

    [SerializeField] private GameObject     particleHolder;             // Holds the particles

    [SerializeField] private GameObject     commmonPanel;               // Holds the head and foot of popup menu.

    public KJUIParticleSystem               particleSystem;

    // Animations Settings
    protected float                         fadeTime;
    /// <summary>
    /// Local Y that UpSimple starts from on the way in and returns to on the way out.
    /// </summary>
    protected float yOut = -600f;

    // State Management
    private bool                            unloadAllContent;
    private bool                            hasBeenInit;
    /// <summary>
    /// The blacker fade and the content hide finish independently. OnHideComplete tears down only
    /// once both flags are true.
    /// </summary>
    private bool                            hideContentDone;
    private bool                            hideBlackDone;

    // Content
    private KJPopUpContent                  currentContent;
    /// <summary>
    /// Content waiting for the current content's out animation. OnContentHideComplete loads it and
    /// then clears it.
    /// </summary>
    private KJPopUpContent                  nextContent;
    /// <summary>
    /// Anchored contents that Back returns to, with the most recent one last.
    /// </summary>
    [SerializeField] private List<KJPopUpContent> contentStack;

    // Animation
    public AnimationType                    animationType;
    protected AnimationType                 defaultAnimationType;
    /// <summary>
    /// The popup and wait layers can be open together. Closing the wait layer reads isShowingPopup
    /// to decide on resuming game time and on how to unlock input.
    /// </summary>
    private bool                            isShowingPopup;
    private bool                            isShowingWait;
    protected KJTweenManager                waitBlackTM;
    protected KJTweenManager                waitHolderTM;
    protected KJTweenManager                contentBlackTM;
    protected KJTweenManager contentHolderTM;

    // Timeout (wait mode only)
    private float                           defaultTimeoutDelay;
    private float                           currentTimeoutDelay;
    private KJ.VoidDelegate                 defaultTimeoutDelegate;
    private KJ.VoidDelegate                 currentTimeoutDelegate;
    #endregion
    
    /// <summary>
    /// Singleton property.
    /// </summary>
    private static KJPopUp _Singleton;
    /// <summary>
    /// Created lazily from the "KJPopUp" prefab in Resources on first access. The instance survives
    /// scene loads and is moved last among its siblings. The prefab must carry a KJPopUp component,
    /// because Initialize is called on the result right away.
    /// </summary>
    public static KJPopUp Singleton {
        get {
            if(_Singleton == null) {
                GameObject go = (GameObject)Instantiate(Resources.Load("KJPopUp"));
                DontDestroyOnLoad(go);
                go.transform.SetAsLastSibling();
                go.name = "KJ Pop Up";

                _Singleton = go.GetComponent<KJPopUp>();
                _Singleton.Initialize();
            }

            return _Singleton;
        }
    }

    /// <summary>
    /// Returns a new emitter from the core particle system. Since there is only one instance of the normal
    /// particle system, it should not be terminated between deployments. Rather, simply stop the particle
    /// system when it is not in use.
    /// </summary>
    public static KJEmitter Emitter {
        get {
            // Started on every access, since OnHideComplete terminates the particle system
            // whenever the popup closes.
            Singleton.particleSystem.Start();
            return Singleton.particleSystem.GetNewEmitter();
        }
    }

    /// <summary>
    /// Spawns a new instance of a prefab of menu.
    /// </summary>
    /// <param name="prefab">Prefab of the menu.</param>
    public static T GetNew<T>(GameObject prefab) where T : KJPopUpContent {
        T          content;
        GameObject obj;

        obj = Instantiate(prefab);
        content = obj.GetComponent<T>();
        // Only spawned and initialized here. Nothing is shown until the content is passed to
        // Deploy.
        content.Initialize();

        return content;
    }

    /// <summary>
    /// Spawns a new instance of a prefab of menu. The menu id is treated as the file name of the prefab.
    /// </summary>
    /// <param name="prefabName">Name of the prefab file.</param>
    public static T GetNew<T>(string prefabName) where T : KJPopUpContent {
        // Names resolve under Resources/Popup, e.g. "KJTemplatePopup" loads
        // "Popup/KJTemplatePopup". A missing prefab logs and returns null.
        prefabName = "Popup/" + prefabName;

        GameObject prefab = (GameObject)Resources.Load(prefabName);

        if (prefab == null) {
            KJ.Debug.LogHeader("ERROR", "Prefab name not found in resources: " + prefabName, KJ.DColor.red);
            return null;
        }

        return KJPopUp.GetNew<T>(prefab);
    }

    /// <summary>
    /// Instantiate the popup core.
    /// </summary>
    public void Initialize() {
        // Do nothing if has been initialized
        if(hasBeenInit) {
            return;
        }

        // Set the flag
        gameObject.SetActive(true);
        // Guards repeated calls. Both holders start at zero scale and both blackers at zero alpha,
        // so the first show animates from nothing.
        hasBeenInit = true;
        isShowingPopup = false;
        isShowingWait = false;

        // Create tween manager
        waitBlackTM = new KJTweenManager();
        waitHolderTM = new KJTweenManager();
        contentBlackTM = new KJTweenManager();
        contentHolderTM = new KJTweenManager();

        // Holders
        contentPanel.gameObject.SetActive(false);
        waitPanel.gameObject.SetActive(false);

        // Reset UI to original state
        contentHolder.transform.localScale  = Vector3.zero;
        waitHolder.transform.localScale     = Vector3.zero;

        contentblacker.GetComponent<UnityEngine.UI.Graphic>().color = new Color(0, 0, 0, 0f);
        waitBlacker.GetComponent<UnityEngine.UI.Graphic>().color = new Color(0, 0, 0, 0f);

        // Create the content stack
        contentStack = new List<KJPopUpContent>();

        // Subclass initialize
        OnInitialize();
    }

    /// <summary>
    /// Defines the default settings of the popup. These are set before a popup is displayed.
    /// </summary>
    private void OnInitialize() {
        this.fadeTime       = 0.2f;
        this.defaultTimeoutDelay    = 30f;
        this.animationType  = this.defaultAnimationType = AnimationType.ScaleBack;

        particleSystem = new KJUIParticleSystem();
        particleSystem.Initialize(500);
        particleSystem.SetParent(particleHolder.transform);
    }

    private bool hasInitSize;

    /// <summary>
    /// Runs once, on the first deploy: it gives both blackers the root's sizeDelta so they cover
    /// the whole popup. Later root size changes are not picked up.
    /// </summary>
    private void InitSize() {
        if(!hasInitSize) {
            RectTransform root = GetComponent<RectTransform>();

            RectTransform trans = contentblacker.GetComponent<RectTransform>();
            trans.sizeDelta = root.sizeDelta;

            trans = waitBlacker.GetComponent<RectTransform>();
            trans.sizeDelta = root.sizeDelta;

            hasInitSize = true;
        }
    }

    /// <summary>
    /// Function to access from the main class.
    /// </summary>
    public static void Deploy(KJPopUpContent content) {
        Singleton._Deploy(content);
    }

    /// <summary>
    /// The flag is written onto the content before deploying, so it overrides whatever the prefab
    /// had.
    /// </summary>
    public static void DeployWithAnchorOverride(KJPopUpContent content, bool isAnchor) {
        content.isAnchor = isAnchor;

        Singleton._Deploy(content);
    }

    public static void DeployWithSwitchOverride(KJPopUpContent content, bool isInstant) {
        content.instantSwitch = isInstant;

        Singleton._Deploy(content);
    }

    /// <summary>
    /// Creates a UI pop-up and display it.
    /// </summary>
    public void _Deploy(KJPopUpContent content) {
        // Nothing is showing: open the panel, lock input, pause game time, load the content with
        // animation, and fade the blacker to this content's blackerAlpha. Any other case switches
        // content inside the open popup, and the blacker keeps its alpha.
        if(currentContent == null) {
            // Set mode flags
            isShowingPopup = true;

            // Enable the holder
            contentPanel.gameObject.SetActive(true);
            InitSize();

            // Lock input, pause game
            KJInput.Lock();
            KJTime.Pause(KJTime.TimeSpaceType.Game);

            // Start the particle system.
            particleSystem.Start();

            // Load the content
            LoadContent(content, true);

            // Fade in the background
            contentBlackTM.Run(KJTween.ColorTo(contentblacker , new Color(0, 0, 0, content.blackerAlpha), fadeTime, OnShowComplete, KJ.EaseType.Out, KJTime.TimeSpaceType.UI));

        } else {
            // Add the current menu to content stack if it is an anchor
            if(currentContent.isAnchor) {
                currentContent.isAnchor = true;
                // Pushed before the switch so Back can return to it. UnloadCurrentContent then
                // only deactivates it, because it is in the stack. unloadAllContent is cleared
                // next so a switch never destroys the stack.
                contentStack.Add(currentContent);
            }
            
            // Set flags
            unloadAllContent = false;

            // Load the next content
            if(content.instantSwitch) {
                // Instant switch: unload now and load without animation, so OnContentLoadComplete
                // runs immediately.
                UnloadCurrentContent();
                LoadContent(content, false);
            } else {
                // Otherwise the new content waits in nextContent until the out animation of the
                // current one completes.
                nextContent = content;

                // Hide the current content
                HideContent();
            }
        }
    }

    /// <summary>
    /// Navigate to this content.
    /// </summary>
    public void _DeployWithAnchorOverride(KJPopUpContent content, bool isAnchor) {
        content.isAnchor = isAnchor;

        // Routes through the static Deploy, so it always acts on the singleton, not necessarily
        // this instance.
        Deploy(content);
    }

    /// <summary>
    /// Navigate to this content.
    /// </summary>
    public void _DeployWithSwitchOverride(KJPopUpContent content, bool isInstant) {
        content.instantSwitch = isInstant;

        Deploy(content);
    }

    /// <summary>
    /// Loads the content.
    /// </summary>
    private void LoadContent(KJPopUpContent content, bool animate = true) {
        // Store the now content
        currentContent = content;

        // Inject the content as a child of the panel
        currentContent.transform.parent      = contentHolder.transform;
        // Assigning transform.parent keeps the world position, so position and scale are reset to
        // sit at the holder origin at unit scale.
        currentContent.transform.localPosition = Vector3.zero;
        currentContent.transform.localScale    = Vector3.one;

        // Store the mode in content reference
        currentContent.PopUp = this;
        // KJPopUpContent.Close relies on this back reference.
        currentContent.gameObject.SetActive(true);

        // Show the head and foot
        commmonPanel.gameObject.SetActive(content.isCommon);

        // Always show particles on top
        particleHolder.transform.SetAsLastSibling();

        // Animate
        if(animate)
            AnimateIn();
        else
            OnContentLoadComplete();
    }

    /// <summary>
    /// Hide the current content.
    /// </summary>
    private void HideContent() {
        // Stays false while a next content is loaded. It becomes true only when the hide ends with
        // nothing to load.
        hideContentDone = false;

        AnimateOut();
    }

    /// <summary>
    /// Unload the current menu and destroy all content in the content stack.
    /// </summary>
    private void UnloadCurrentContent() {
        // Unload the current content only
        if(this.currentContent != null) {
            // Anchored content still on the stack is only deactivated so it can be redeployed.
            // Everything else is terminated and destroyed.
            if(this.currentContent.isAnchor && contentStack.Contains(currentContent)) {
                currentContent.gameObject.SetActive(false);
            } else {
                this.currentContent.Terminate();
                Destroy(this.currentContent.gameObject);
            }
        }

        // Destroy all content in the content stack
        if(unloadAllContent) {
            //Terminate all content in the stack
            for(int i = contentStack.Count-1; i > -1; i--) {
                // Only on the Close path. Entries are destroyed last to first, and the list itself
                // is cleared later in OnHideComplete.
                contentStack[i].Terminate();
                Destroy(this.contentStack[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Go to the previous menu, or close the popup completely if there is no menu left.
    /// </summary>
    public static void Back() {
        Singleton._Back();
    }

    /// <summary>
    /// Go to the previous menu, or close the popup completely if there is no menu left.
    /// </summary>
    public void _Back() {
        // With no anchor to return to, Back closes the whole popup.
        if(contentStack.Count == 0) {
            Close();
            return;
        }

        // Get the last content
        int index = contentStack.Count - 1;
        // The popped anchor is deployed through the switch branch. If the content being left is
        // itself an anchor, it is pushed in turn.
        KJPopUpContent content = contentStack[index];

        // Remove the last content
        contentStack.RemoveAt(index);

        // Deploy the content
        Deploy(content);
    }

    /// <summary>
    /// Close the popup menu completely.
    /// </summary>
    public static void Close() {
        Singleton._Close();
    }

    /// <summary>
    /// Close the popup menu completely.
    /// </summary>
    public void _Close() {
        // Close the wait menu if exists
        if(isShowingWait) {
            // The wait layer is closed as well so both layers end together.
            CloseWait();
        }

        // Set mode
        unloadAllContent = true;

        // Lock input, Resume Game
        KJInput.Lock();
        // Game time resumes as the close animation starts. Input stays locked until OnHideComplete
        // unlocks it.
        KJTime.Resume(KJTime.TimeSpaceType.Game);

        // Reset the hide states
        hideContentDone = hideBlackDone = false;

        // Fade out the background
        contentBlackTM.Run(KJTween.ColorTo(contentblacker, new Color(0, 0, 0, 0f), fadeTime, OnBlackHideComplete, KJ.EaseType.Out, KJTime.TimeSpaceType.UI));

        // Hide all contents
        HideContent();
    }

    /// <summary>
    /// Create a wait window with black back and loading window
    /// </summary>
    public static void DeployWait(float timeout = 0, KJ.VoidDelegate timeoutDelegate = null) {
        Singleton._DeployWait(timeout, timeoutDelegate);
    }

    /// <summary>
    /// Create a wait window with black back and loading window
    /// </summary>
    public void _DeployWait(float timeout = 0, KJ.VoidDelegate timeoutDelegate = null) {
        // Skip if already deployed
        if(!isShowingWait) {
            // Set mode
            isShowingWait = true;

            // Enable the holder
            waitPanel.gameObject.SetActive(true);

            // Lock input, pause game
            KJInput.Lock();
            KJTime.Pause(KJTime.TimeSpaceType.Game);

            // Fade in the background
            waitBlackTM.Run(KJTween.ColorTo(waitBlacker , new Color(0, 0, 0, 0.85f), fadeTime, OnShowWaitComplete, KJ.EaseType.Out, KJTime.TimeSpaceType.UI));

            // Animate in the loading window
            waitHolderTM.Run(KJTween.ScaleTo(waitHolder, 1f, fadeTime, null, KJ.EaseType.BackOut, KJTime.TimeSpaceType.UI));
        }

        // Zero means the default delay, e.g. DeployWait() waits 30 seconds and DeployWait(5) waits
        // 5.
        currentTimeoutDelay = timeout == 0 ? defaultTimeoutDelay : timeout;
        // Scheduled on UI time, so it still runs while game time is paused. This is scheduled on
        // every call, even when the wait layer is already showing.
        KJTime.Add(KJTime.TimeSpaceType.UI, Timeout, currentTimeoutDelay, 1);
        // Replaces any earlier delegate. Null lets Timeout fall back to defaultTimeoutDelegate.
        currentTimeoutDelegate = timeoutDelegate;

    }

    /// <summary>
    /// Close a wait window.
    /// </summary>
    public static void CloseWait() {
        Singleton._CloseWait();
    }

    /// <summary>
    /// Close a wait window.
    /// </summary>
    public void _CloseWait() {
        // The popup layer also paused game time, so game time is resumed only when no popup
        // remains open.
        if(!isShowingPopup) {
            KJTime.Resume(KJTime.TimeSpaceType.Game);
        }

        // Fade out the background
        waitBlackTM.Run(KJTween.ColorTo(waitBlacker, new Color(0, 0, 0, 0f), fadeTime, OnHideWaitComplete, KJ.EaseType.Out, KJTime.TimeSpaceType.UI));

        // Hide the wait content
        waitHolderTM.Run(KJTween.ScaleTo(waitHolder, 0f, fadeTime, null, KJ.EaseType.BackIn, KJTime.TimeSpaceType.UI));

        // Cancels the scheduled Timeout and drops its delegate so an old callback cannot fire
        // after closing.
        EndTimeout();
    }

    /// <summary>
    /// The per-call delegate wins over the default one. The wait layer closes either way.
    /// </summary>
    private void Timeout() {
        if(currentTimeoutDelegate != null) {
            currentTimeoutDelegate();
        } else if(defaultTimeoutDelegate != null) {
            defaultTimeoutDelegate();
        } else {
            KJ.Debug.Log("Timeout: No delegate has been set.", KJ.DColor.red);
        }

        CloseWait();
    }

    private void EndTimeout() {
        this.currentTimeoutDelegate = null;
        KJTime.Remove(Timeout);
    }

    /// <summary>
    /// Turn on all input components in the popup hierarchy.
    /// </summary>
    private void UnlockPopupInput() {
        // Reapplied after every load so the new content's interactables are flagged before input
        // is limited to the popup.
        KJInteractable[] allInt = GetComponentsInChildren<KJInteractable>();

        foreach(KJInteractable comInt in allInt)
            comInt.isPopUp = true;
    }

    #region Event Responder
    /// <summary>
    /// Called when the content has been loaded.
    /// </summary>
    private void OnContentLoadComplete() {
        // Callback
        currentContent.OnContentLoaded();

        // Enable input to the popup layer
        UnlockPopupInput();
        KJInput.LockForPopUp();
    }

    /// <summary>
    /// Called when the content has been hidden.
    /// </summary>
    private void OnContentHideComplete() {
        // This will check whether or not to destroy the current content
        UnloadCurrentContent();

        // Load the next content if there is one
        if(nextContent != null) {
            // Loaded with animation. hideContentDone stays false because the popup remains open.
            LoadContent(nextContent);

            nextContent = null;
        } else {
            hideContentDone = true;
            OnHideComplete();
        }
    }

    /// <summary>
    /// Called when the popup menu has been displayed.
    /// </summary>
    private void OnShowComplete() {

    }

    /// <summary>
    /// Called when the black background has been hidden.
    /// </summary>
    private void OnBlackHideComplete() {
        hideBlackDone = true;
        OnHideComplete();
    }

    /// <summary>
    /// Called when the popup has been hidden completely.
    /// </summary>
    private void OnHideComplete() {
        // Called from both the content and blacker callbacks, in either order. Only the second one
        // to arrive does the teardown.
        if(hideBlackDone && hideContentDone) {

            // Clear all
            currentContent = null;
            nextContent = null;
            contentStack.Clear();

            // Animation states
            hideBlackDone = hideContentDone = isShowingPopup = false;

            // Disable the holder
            contentPanel.gameObject.SetActive(false);

            // Unlock all popup input
            KJInput.Unlock();

            // Stop the particle
            particleSystem.Terminate();
        }

        
    }

    /// <summary>
    /// Called when the wait windows has been shown.
    /// </summary>
    private void OnShowWaitComplete() {
    
    }

    /// <summary>
    /// Called when the wait window has been hidden.
    /// </summary>
    private void OnHideWaitComplete() {
        // Input returns to popup-only mode while a popup is still open, and is fully unlocked
        // otherwise.
        if(isShowingPopup) {
            KJInput.LockForPopUp();
        } else {
            KJInput.Unlock();
        }

        isShowingWait = false;
        waitPanel.gameObject.SetActive(false);
    }
    #endregion

    #region Animation
    /// <summary>
    /// Animates the menu when gets coming in.
    /// </summary>
    protected virtual void AnimateIn() {
        // Every in animation starts at zero scale at the origin. None and UpSimple set the scale
        // to one themselves.
        contentHolder.transform.localScale = Vector3.zero;
        contentHolder.transform.localPosition = Vector3.zero;

        CalibrateAnimationType();
        switch(this.animationType) {
            case AnimationType.None:
                AnimateNoneIn();
                break;
            case AnimationType.UpSimple:
                AnimateUpSimpleIn();
                break;
            case AnimationType.ScaleSimple:
                AnimateScaleSimpleIn();
                break;
            case AnimationType.ScaleBack:
                AnimateScaleBackIn();
                break;
        }
    }

    /// <summary>
    /// Animates the menu when gets coming out.
    /// </summary>
    protected virtual void AnimateOut() {
        CalibrateAnimationType();

        switch(this.animationType) {
            case AnimationType.None:
                AnimateNoneOut();
                break;
            case AnimationType.UpSimple:
                AnimateUpSimpleOut();
                break;
            case AnimationType.ScaleSimple:
                AnimateScaleSimpleOut();
                break;
            case AnimationType.ScaleBack:
                AnimateScaleBackOut();
                break;
        }
    }

    /// <summary>
    /// Choose the animation for the popup.
    /// </summary>
    private void CalibrateAnimationType() {
        // Requires currentContent to be set. This overwrites the public animationType field on
        // every animation.
        if(currentContent.animationType == AnimationType.Default)
            this.animationType = defaultAnimationType;
        else
            this.animationType = currentContent.animationType;
    }

    // Animation Methods
    private void AnimateUpSimpleIn() {
        contentHolder.transform.localScale = Vector3.one;

        KJMath.SetY(contentHolder.transform, yOut);
        contentHolderTM.Run(KJTween.MoveYTo(contentHolder, 0, fadeTime, OnContentLoadComplete, KJ.EaseType.Out, KJTime.TimeSpaceType.UI));
    }

    private void AnimateUpSimpleOut() {
        contentHolderTM.Run(KJTween.MoveYTo(contentHolder, yOut, fadeTime, OnContentHideComplete, KJ.EaseType.In, KJTime.TimeSpaceType.UI));
    }

    private void AnimateScaleBackIn() {
        contentHolderTM.Run(KJTween.ScaleTo(contentHolder, 1f, fadeTime, OnContentLoadComplete, KJ.EaseType.BackOut, KJTime.TimeSpaceType.UI));
    }

    private void AnimateScaleBackOut() {
        contentHolderTM.Run(KJTween.ScaleTo(contentHolder, 0f, fadeTime, OnContentHideComplete, KJ.EaseType.BackIn, KJTime.TimeSpaceType.UI));
    }

    private void AnimateNoneIn() {
        contentHolder.transform.localScale = Vector3.one;
        OnContentLoadComplete();
    }

    /// <summary>
    /// Completes synchronously, so OnContentHideComplete runs inside HideContent.
    /// </summary>
    private void AnimateNoneOut() {
        OnContentHideComplete();
    }

    private void AnimateScaleSimpleIn() {
        contentHolderTM.Run(KJTween.ScaleTo(contentHolder, 1f, fadeTime, OnContentLoadComplete, KJ.EaseType.Out, KJTime.TimeSpaceType.UI));
    }

    private void AnimateScaleSimpleOut() {
        contentHolderTM.Run(KJTween.ScaleTo(contentHolder, 0f, fadeTime, OnContentHideComplete, KJ.EaseType.In, KJTime.TimeSpaceType.UI));

    }
    #endregion

}
