/*
 * Component that KJPoolList adds to each pooled instance. SetPoolInfo hides the object and links
 * it to its pool. Activate shows it and runs onActivate. Deactivate acts only on an active object:
 * it runs onDeactivate, hides the object and returns it to the pool's free list. Recycle does the
 * callback and hiding without touching the pool's lists.
 */
using UnityEngine;

public class KJPoolObject : MonoBehaviour
{
    private KJ.VoidDelegate onActivate;
    private KJ.VoidDelegate onDeactivate;
    private KJPoolList poolList;
    private bool isActive;
    private string name = "Unnamed";

    public void AddDelegates(KJ.VoidDelegate _onActivate, KJ.VoidDelegate _onDeactivate)
    {
        onActivate = _onActivate;
        onDeactivate = _onDeactivate;
    }

    public void SetPoolInfo(KJPoolList poolList, string objectName)
    {
        gameObject.SetActive(false);
        this.poolList = poolList;
        name = objectName;
    }

    public void Activate()
    {
        isActive = true;
        gameObject.SetActive(true);
        if (onActivate != null)
        {
            onActivate();
        }
    }

    public void Deactivate()
    {
        // Without this guard, a second Deactivate would add the object to the pool's free list
        // twice.
        if (isActive)
        {
            Recycle();
            poolList.SwitchToFree(this);
            isActive = false;
        }
    }

    public void Recycle()
    {
        if (onDeactivate != null)
        {
            onDeactivate();
        }
        gameObject.SetActive(false);
    }
}
