/*
 * Drives a scene change as fade out, scene load, an optional loading phase and fade in. FadeOut
 * registers Run with the system timer. Run eases fadeProgress toward 1 or 0, and on reaching it
 * calls OnFadedOut or OnFadedIn and unregisters. OnFadedOut clears the object pool and the game
 * and UI timers, then loads the target scene. After the level loads, CheckForLoad runs once: with
 * no pending loaders it fades in; otherwise LoaderIn starts RunLoad, which polls until every
 * loader is done, and LoaderOut then leads to FadeIn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KJTransitioner : MonoBehaviour
{
	private const float convergeFactor = .15f;

	public enum FadeType
	{
		In, 
		Out,
		Transition
	}

	/// <summary>
	/// Direction of the running fade; fadeState is what callers read, being In, Out or Transition.
	/// </summary>
	private FadeType fadeType;

	public FadeType fadeState;

    /// <summary>
    /// A value of -1 means the scene is loaded by targetSceneName.
    /// </summary>
    protected int targetSceneId = -1;

    protected string targetSceneName = string.Empty;

    protected float fadeProgress;

    private List<KJLoader> loaderList;

    #region FadeInterface

    public virtual void FadeToScene(int sceneId = -1)
    {
        targetSceneId = sceneId;

        FadeOut();
    }

    public virtual void FadeToScene(string sceneName = "")
    {
        // Reset so the name is used even after an earlier request by id.
        targetSceneId = -1;
        targetSceneName = sceneName;
        
        FadeOut();
    }

    public virtual void SetToIn()
    {
		fadeProgress = 0;

		Render();

        gameObject.SetActive(false);

        fadeState = FadeType.In;
    }

    public virtual void SetToOut()
    {
		fadeProgress = 1;

		Render();

        gameObject.SetActive(true);

        fadeState = FadeType.Out;
    }

    public virtual void FadeIn()
    {
        fadeType = FadeType.In;
        
        fadeState = FadeType.Transition;
        
        KJTime.Add(KJTime.TimeSpaceType.System, Run);
    }

    public virtual void FadeOut()
	{
		fadeType = FadeType.Out;

		fadeState = FadeType.Transition;

		KJTime.Add(KJTime.TimeSpaceType.System, Run);

        gameObject.SetActive(true);
	}

    #endregion

    #region FadeVisualState

    protected virtual void OnFadedIn()
    {
        gameObject.SetActive(false);

        fadeState = FadeType.In;
    }

    protected virtual void OnFadedOut()
    {
        // clear list object pool
        KJSingleton<KJPool>.Singleton.Clear();

        KJTime.RemoveGameAndUITimers();

        ExecuteSceneSwitch();

        fadeState = FadeType.Out;
    }

    #endregion

    #region LoadingState

    protected virtual void ExecuteSceneSwitch()
    {
        // A fresh list is made before loading, so only loaders added during the new scene through
        // AddLoader count toward LoadProgress.
        loaderList = new List<KJLoader>();

        if (targetSceneId == -1) 
            Application.LoadLevel(targetSceneName);
        else
            Application.LoadLevel(targetSceneId);
        
        targetSceneId = -1;
        
        targetSceneName = string.Empty;
    }

    private void OnLevelWasLoaded()
    {
        OnSceneSwitched();
    }

    public virtual void OnSceneSwitched()
    {
        KJTime.Add(KJTime.TimeSpaceType.System, CheckForLoad);
    }

    protected virtual void OnLoadUpdate()
    {
    }

    #region LoadProcess

    private void CheckForLoad()
    {
        // Removes itself so it runs a single time per scene load.
        KJTime.Remove(CheckForLoad);

        if (LoadProgress == 1f)
            FadeIn();
        else
            LoaderIn();
    }

    private void RunLoad()
    {
        if (LoadProgress == 1f)
        {
            KJTime.Remove(RunLoad);
            LoaderOut();
        }

        // OnLoadUpdate still runs on the tick when progress reaches 1, so a bar can show full
        // before the loader leaves.
        OnLoadUpdate();
    }

    protected virtual void LoaderIn()
    {
        OnLoaderIn();
    }

    protected virtual void OnLoaderIn()
    {
        KJTime.Add(KJTime.TimeSpaceType.System, RunLoad);
    }

    protected virtual void LoaderOut()
    {
        OnLoaderOut();
    }

    protected virtual void OnLoaderOut()
    {
        FadeIn();
    }

    #endregion

    protected float LoadProgress
    {
        get
        {
            // No loaders counts as fully loaded.
            if (loaderList == null || loaderList.Count == 0)
                return 1;

            float l = 0;

            foreach (KJLoader kjl in loaderList)
                l += kjl.Progress;

            // A plain average: loaders at 1 and 0.5 give 0.75.
            return l / loaderList.Count;
        }
    }

    public void AddLoader(KJLoader loader)
    {
        if (loaderList == null)
            loaderList = new List<KJLoader>();
        
        loaderList.Add(loader);
    }

    #endregion

    protected virtual void Render()
    {
    }

    private void Run()
    {
		if(fadeType == FadeType.In)
			KJMath.ConvergeToTarget(ref fadeProgress, 0, convergeFactor, 0.01f);
		else if(fadeType == FadeType.Out)
			KJMath.ConvergeToTarget(ref fadeProgress, 1, convergeFactor, 0.01f);

		// Completion is tested only at exactly 0 or 1.
		if(fadeProgress == 0 || fadeProgress == 1)
		{
			if(fadeType == FadeType.In)
				OnFadedIn();
			else
				OnFadedOut();

			KJTime.Remove(Run);
		}

		// Rendered after the finish callbacks, so the final value is drawn.
		Render();
	}

}
