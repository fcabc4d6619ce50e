/*
 * Generic lazy singleton: Singleton creates the instance with new T() and runs OnInitialize once,
 * guarded by a flag that is separate for each T.
 */
using UnityEngine;

public abstract class KJSingleton<T> where T : KJSingleton<T>, new() {

	protected KJSingleton() { }

	private static T _Singleton;
	protected static bool hasBeenInit = false;
	public static T Singleton {
		get {
			if(_Singleton == null) {
				_Singleton = new T();
				_Singleton.InternalInit();
			}
			return _Singleton;
		}
	}

	public static bool HasBeenInitialized {
		get { return hasBeenInit; }
	}

	/// <summary>
	/// Reading Singleton already initializes the instance, so this only forces its creation.
	/// </summary>
	public static void Initialize() {
		Singleton.InternalInit();
	}

	private void InternalInit() {
		if(hasBeenInit) {
			return;
		}
		hasBeenInit = true;
		OnInitialize();
	}

	protected virtual void OnInitialize() { }
}
