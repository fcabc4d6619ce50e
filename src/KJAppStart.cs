/*
 * Boots shared systems once per app run, then sets the UI particle parent and refills the object
 * pool in every scene that holds this component. Pool entries that need prewarming hand back
 * loaders, which are registered with the transitioner and started.
 */
using UnityEngine;

public class KJAppStart : MonoBehaviour {
	[SerializeField]
	private bool debugMode;
	[SerializeField]
	private KJDebug.DebugProfile debugProfile;
	[SerializeField]
	private KJTransitioner transitionerPrefab;
	[SerializeField]
	private Transform uiParticleParent;

	public KJPool.PoolEntry[] poolObjects;

	private void Start() {
		// Core, pop-ups, debug and the transitioner are set up only on the first run; later scenes
		// skip straight to the per-scene steps below.
		if(!KJSingleton<KJCore>.HasBeenInitialized) {
			KJSingleton<KJCore>.Initialize();
			KJPopUp.Singleton.Initialize();
			
			KJDebug.IsActive = debugMode;
			KJSingleton<KJDebug>.Singleton.debugProfile = debugProfile;
			KJSingleton<KJDebug>.Initialize();
			
			GameObject transitionerObject;
			if(transitionerPrefab != null) {
				transitionerObject = transitionerPrefab.gameObject;
			} else {
				// Without an assigned prefab, the transitioner comes from the KJTransitioner
				// resource instead.
				transitionerObject = (GameObject)Resources.Load("KJTransitioner");
			}
			KJSingleton<KJCore>.Singleton.Transitioner = GameObject.Instantiate<GameObject>(transitionerObject).GetComponent<KJTransitioner>();
		}
		SetParticleParent();
		InitializePool();
	}

	private void InitializePool() {
		KJSingleton<KJPool>.Singleton.Clear();
		int loadCount = 0;
		for(int i = 0; i < poolObjects.Length; i++) {
			KJPool.PoolEntry p = poolObjects[i];
			KJLoader prewarm = KJSingleton<KJPool>.Singleton.AddPoolList(p);
			if(prewarm != null) {
				KJSingleton<KJCore>.Singleton.Transitioner.AddLoader(prewarm);
				prewarm.Start();
				loadCount++;
			}
		}
		// If any prewarm loader started, the transitioner is forced into its Out state and told
		// the scene switched, unless it is already Out.
		if(loadCount > 0 && KJSingleton<KJCore>.Singleton.Transitioner.fadeState != KJTransitioner.FadeType.Out) {
			KJSingleton<KJCore>.Singleton.Transitioner.SetToOut();
			KJSingleton<KJCore>.Singleton.Transitioner.OnSceneSwitched();
		}
	}

	private void SetParticleParent() {
		if(uiParticleParent != null) {
			KJUIParticleSystem.Singleton.SetParent(uiParticleParent);
		}
	}
}
