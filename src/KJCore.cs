/*
 * Singleton that keeps the scene transitioner alive across scene loads and forwards FadeToScene
 * calls to it, so Transitioner must be assigned before any fade.
 */
using UnityEngine;

public class KJCore : KJSingleton<KJCore> {

	private KJTransitioner _Transitioner;
	public KJTransitioner Transitioner {
		get { return _Transitioner; }
		set {
			_Transitioner = value;
			_Transitioner.gameObject.name = "Transitioner";
			GameObject.DontDestroyOnLoad(_Transitioner.gameObject);
		}
	}

	protected override void OnInitialize() {
		Application.targetFrameRate = 60;
		// The flag is already set here, so this call returns at once.
		Initialize();
	}

	public void FadeToScene(int sceneId) {
		Transitioner.FadeToScene(sceneId);
	}

	public void FadeToScene(string sceneId) {
		Transitioner.FadeToScene(sceneId);
	}
}
