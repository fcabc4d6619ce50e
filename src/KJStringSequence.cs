/*
 * Reveals a string a few characters at a time. Set stores the text and resets the count. Each Step
 * call from the caller extends CurrentText by charactersPerUpdate characters. Once the full length
 * was reached on an earlier Step, the next Step calls End, which marks the sequence done and fires
 * onComplete.
 */
using UnityEngine;

public class KJStringSequence
{
    private string originalText;
    private string currentText;
    private KJ.VoidDelegate onComplete;
    private float updateSpeed;
    private int charactersPerUpdate = 2;
    private int charCount;

    public bool isDone;

    public KJStringSequence()
    {
    }

    public void Set(string originalText)
    {
        // This overload reveals one character per Step.
        Set(originalText, 0f, 1);
    }

    public void Set(string originalText, float updateSpeed, int charactersPerUpdate)
    {
        this.originalText = originalText;
        this.updateSpeed = updateSpeed;
        this.charactersPerUpdate = charactersPerUpdate;
        charCount = 0;
        isDone = false;
    }

    public void SetDelegate(KJ.VoidDelegate onComplete)
    {
        this.onComplete = onComplete;
    }

    /// <summary>
    /// Can be called directly to skip to the full text; it fires onComplete on every call, even
    /// when already done.
    /// </summary>
    public void End()
    {
        charCount = originalText.Length;
        CurrentText = originalText;
        isDone = true;
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void Step()
    {
        // For null or empty text nothing happens: isDone stays false and onComplete never fires.
        if (isDone || string.IsNullOrEmpty(originalText))
        {
            return;
        }
        // For "Hello" at 2 per update, Steps show "He", "Hell", then "Hello" (6 bounded to 5), and
        // only the fourth Step calls End, so completion comes one Step after the full text is
        // shown.
        if (charCount == originalText.Length)
        {
            End();
        }
        else
        {
            charCount += charactersPerUpdate;
            // The equality check above needs charCount to reach exactly Length, which bounding it
            // to 0..Length here provides; it also keeps Substring within range.
            KJMath.Cap(ref charCount, 0, originalText.Length);
            CurrentText = originalText.Substring(0, charCount);
        }
    }

    public string CurrentText
    {
        get
        {
            return currentText;
        }
        set
        {
            currentText = value;
        }
    }
}
