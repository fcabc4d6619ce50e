/*
 * Draws the fade as a black full-screen overlay whose alpha equals fadeProgress, and shows a
 * loading bar that slides vertically between -600 and 0. When the fade-out finishes, the bar is
 * reset to zero and KJRender.Reset runs before the base class loads the scene. While loaders are
 * pending, the bar follows LoadProgress.
 */
using UnityEngine;
using UnityEngine.UI;

public class KJDefaultTransitioner : KJTransitioner
{
    public KJBar bar;

    public Graphic blackOut;

    private float barInPosition = 0;

    private float barOutPosition = -600;

    #region ColdDown

    private void Awake()
    {
        bar.gameObject.SetActive(false);

        // SetToIn starts the overlay at zero alpha and deactivates this object until a fade
        // begins.
        SetToIn();

        // The overlay is sized to the screen in pixels only once, at Awake.
        blackOut.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    #endregion

    #region Visual

    protected override void Render()
    {
        blackOut.color = new Color(0, 0, 0, fadeProgress);
    }

    protected override void OnFadedOut()
    {
        bar.SetValue(0f, true);

        KJRender.Reset();

        base.OnFadedOut();
    }

    // load bar
    protected override void OnLoadUpdate()
    {
        bar.SetValue(LoadProgress);
    }

    protected override void LoaderIn()
    {
        bar.gameObject.SetActive(true);

        // The bar starts at the out position so the tween slides it into place.
        KJMath.SetY(bar, barOutPosition);

        KJTween.MoveYTo(bar.gameObject, barInPosition, 0.5f, OnLoaderIn);
    }

    protected override void LoaderOut()
    {
        KJTween.MoveYTo(bar.gameObject, barOutPosition, 0.5f, OnLoaderOut);
    }

    #endregion
}
