/*
 * Singleton registry of object pools keyed by prefab name. AddPoolList creates a KJPoolList under
 * the holder object and returns the loader from its Initialize. GetNew and Deactivate look a pool
 * up by name and log an error for unknown names. Clear resets the registry and replaces the holder
 * with a new one kept across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KJPool : KJSingleton<KJPool> {

    private GameObject poolHolder;

    [Serializable]
    public class PoolEntry
    {
        [SerializeField]
        public GameObject modelPrefab;
        [SerializeField]
        public int maxAmount;
        [SerializeField]
        public bool isHardCapped;
        [SerializeField]
        public int loadPerFrame;
    }

    private Dictionary<string, KJPoolList> poolListDictionary;

    protected override void OnInitialize()
    {
        poolListDictionary = new Dictionary<string, KJPoolList>();
    }

    public KJLoader AddPoolList(PoolEntry poolEntry)
    {
        // The prefab's name is the key; a second entry with the same name makes Dictionary.Add
        // throw.
        string key = poolEntry.modelPrefab.name;
        KJPoolList poolList = new KJPoolList(poolHolder);
        poolListDictionary.Add(key, poolList);
        return poolList.Initialize(
            poolEntry.modelPrefab, 
            poolEntry.maxAmount, 
            poolEntry.isHardCapped, 
            poolEntry.loadPerFrame);
    }

    public static GameObject GetNew(string prefabName)
    {
        return Singleton._GetNew(prefabName);
    }

    /// <summary>
    /// Uses the component type's name as the prefab name, so it only finds pools whose prefab is
    /// named after T. It returns null when the lookup fails.
    /// </summary>
    public static T GetNew<T>() where T : Component
    {
        string prefabName = typeof(T).Name;
        GameObject newGameObject = GetNew(prefabName);
        return newGameObject == null ? null : newGameObject.GetComponent<T>();
    }

    private GameObject _GetNew(string prefabName)
    {
        if (!poolListDictionary.ContainsKey(prefabName))
        {
            KJ.Debug.LogHeader("Error", "A pool has not been initialized yet for this object: "+prefabName, KJ.DColor.Red);
            return null;
        }

        KJPoolList poolList = poolListDictionary[prefabName];
        return poolList.GetNew();
    }

    public void DeactivateAll()
    {
        foreach (var pool in poolListDictionary.Values)
        {
            pool.DeactivateAll();
        }
    }

    public void Deactivate<T>() where T : Component
    {
        string prefabName = typeof(T).Name;
        Deactivate(prefabName);
    }

    public void Deactivate(string prefabName)
    {
        if (poolListDictionary.ContainsKey(prefabName))
        {
            KJPoolList poolList = poolListDictionary[prefabName];
            poolList.DeactivateAll();
        }
        else
        {
            KJ.Debug.LogHeader("Error", "A pool has not been initialized yet for this object: " + prefabName, KJ.DColor.Red);
        }
    }

    /// <summary>
    /// Creates the holder that later AddPoolList calls pass to new pools; destroying the previous
    /// holder also destroys its children.
    /// </summary>
    public void Clear()
    {
        DeactivateAll();
        poolListDictionary.Clear();
        if (poolHolder != null)
        {
            UnityEngine.Object.Destroy(poolHolder);
        }
        poolHolder = new GameObject("Pool Holder");
        UnityEngine.Object.DontDestroyOnLoad(poolHolder);
    }

}
