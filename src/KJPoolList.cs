/*
 * Keeps a pool of instances of one prefab under a holder GameObject, tracked in a free list and an
 * active list. The constructor creates the holder and Initialize builds the objects, either all at
 * once or through a returned KJLoader when loadPerFrame is nonzero. Both lists are created in
 * Initialize, so it must run before GetNew. GetNew hands out a free object; when none is free it
 * either instantiates another or, if hard-capped, reuses the oldest active one. Objects go back to
 * the free list when KJPoolObject.Deactivate calls SwitchToFree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KJPoolList
{
    private List<KJPoolObject> freeObjects;
    private List<KJPoolObject> activeObjects;
    private GameObject modelPrefab;
    private GameObject poolHolder;
    private string name = "Unnamed";
    private bool isHardCapped;
    private int objectCount;

    public KJPoolList(GameObject parentObject)
    {
        poolHolder = new GameObject();
        poolHolder.transform.parent = parentObject.transform;
    }

    /// <summary>
    /// Returns null when every object was built here; otherwise returns a loader set up with
    /// loadPerFrame, maxAmount and the creation callback, and the caller drives it.
    /// </summary>
    public KJLoader Initialize(GameObject modelPrefab, int maxAmount, bool isHardCapped, int loadPerFrame = 0)
    {
        this.modelPrefab = modelPrefab;
        this.isHardCapped = isHardCapped;
        name = modelPrefab.name;
        poolHolder.name = name + " Pool";
        // Calling Initialize again replaces both lists, so earlier objects stay under the holder
        // but are no longer tracked.
        freeObjects = new List<KJPoolObject>();
        activeObjects = new List<KJPoolObject>();
        if (loadPerFrame == 0)
        {
            for (int i = 0; i < maxAmount; i++)
            {
                // The created object is put in freeObjects and hidden by SetPoolInfo, so after
                // this loop the pool holds maxAmount free, inactive objects.
                CreateNewActiveObject();
            }
            return null;
        }
        else
        {
            KJLoader loader = new KJLoader();
            loader.Set(0f, loadPerFrame, maxAmount, VoidCreateNewActiveObject);
            return loader;
        }
    }

    public GameObject GetNew()
    {
        KJPoolObject poolObject = null;
        if (freeObjects.Count > 0)
        {
            // Free objects are taken from the front, so the oldest one returned is reused first.
            poolObject = freeObjects[0];
            freeObjects.RemoveAt(0);
        }
        else
        {
            if (!isHardCapped)
            {
                poolObject = CreateNewActiveObject();
                // CreateNewActiveObject puts the new object in freeObjects; removing it here keeps
                // it from being listed as both free and active.
                freeObjects.Remove(poolObject);
            }
            else
            {
                // With a hard cap and no free objects, the oldest active object is taken; if
                // activeObjects is also empty (maxAmount 0), indexing it throws
                // ArgumentOutOfRangeException.
                poolObject = RecycleActiveObject();
            }
        }
        activeObjects.Add(poolObject);
        poolObject.Activate();
        return poolObject.gameObject;
    }

    public void SwitchToFree(KJPoolObject poolObject)
    {
        activeObjects.Remove(poolObject);
        freeObjects.Add(poolObject);
        // Objects may have been moved under another parent while active; this puts them back under
        // the holder.
        if (poolObject.gameObject.transform.parent != poolHolder.transform)
        {
            poolObject.gameObject.transform.parent = poolHolder.transform;
        }
    }

    public void DeactivateAll()
    {
        // Deactivate calls SwitchToFree, which removes the object from activeObjects; walking
        // backwards keeps the remaining indices valid while the list shrinks.
        for (int i = activeObjects.Count - 1; i > -1; i--)
        {
            activeObjects[i].Deactivate();
        }
        activeObjects.Clear();
    }

    /// <summary>
    /// Gives the creation step a void signature so it can be passed to the loader.
    /// </summary>
    private void VoidCreateNewActiveObject()
    {
        CreateNewActiveObject();
    }

    private KJPoolObject CreateNewActiveObject()
    {
        GameObject theObject = UnityEngine.Object.Instantiate(modelPrefab);
        // With a prefab named "Coin", objects are named "Coin 0", "Coin 1" and so on; the counter
        // is never reset, even by a later Initialize.
        string objName = name + " " + (objectCount++);
        theObject.name = objName;

        KJPoolObject poolObject = theObject.AddComponent<KJPoolObject>();
        poolObject.SetPoolInfo(this, objName);

        // Calls InitializeDelegates once on each KJObject component on the new instance's root
        // object.
        KJObject[] kObjects = theObject.GetComponents<KJObject>();
        foreach (KJObject kObject in kObjects)
        {
            kObject.InitializeDelegates();
        }

        freeObjects.Add(poolObject);
        theObject.transform.parent = poolHolder.transform;
        return poolObject;
    }

    private KJPoolObject RecycleActiveObject()
    {
        KJPoolObject poolObject = activeObjects[0]; // default to recycling the first in is first out
        activeObjects.RemoveAt(0);
        // Recycle runs the deactivate callback and hides the object, but leaves its isActive flag
        // and the lists alone; GetNew then adds it to the end of activeObjects, so it becomes the
        // newest.
        poolObject.Recycle();
        return poolObject;
    }
}
