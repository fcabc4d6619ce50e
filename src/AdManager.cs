/*
 * Sets up Unity Ads once when the singleton initialises and reports whether the "video" placement
 * is ready. It plays that placement with a callback that resets the game scene when the ad ends.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : KJSingleton<AdManager> {
    const string kGameId = "UNITY_ADS_GAME_ID_PLACEHOLDER";
    const string kPlacementId = "video";
    public int playCount = 0;

    protected override void OnInitialize() {
        Advertisement.Initialize(kGameId, false);
    }

    public bool IsAdsReady {
        get {
            return Advertisement.IsReady(kPlacementId);
        }
    }

    public void ShowAdsUnity() {
        ShowOptions options = new ShowOptions();
        options.resultCallback = OnAdsResult;
        Advertisement.Show(kPlacementId, options);
    }

    /// <summary>
    /// The game is reset whatever the result is, whether the ad finished, was skipped or failed.
    /// </summary>
    void OnAdsResult(ShowResult result) {
        Debug.Log("Ads " + result);
        GameScene.Singleton.Reset();
    }
}
