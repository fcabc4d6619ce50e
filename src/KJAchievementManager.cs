/*
 * Signs the local user in through Unity's Social API when the singleton initialises. It reports
 * scores to one leaderboard and progress on three achievements, where Ace Archer fills in
 * proportion to the score and the others complete at once. Each report is skipped while the user
 * is not authenticated.
 */
using UnityEngine;

public class KJAchievementManager : KJSingleton<KJAchievementManager> {
    const string kLeaderboardId = "LEADERBOARD_ID_PLACEHOLDER";
    const string kAceArcherId = "ACHIEVEMENT_ACE_ARCHER_ID_PLACEHOLDER";
    const string kConsecKillsId = "ACHIEVEMENT_CONSEC_KILLS_ID_PLACEHOLDER";
    const string kNearMissId = "ACHIEVEMENT_NEAR_MISS_ID_PLACEHOLDER";
    // The score at which Ace Archer is complete; a lower score reports its share.
    const int kAceArcherScore = 10;

    protected override void OnInitialize() {
        Social.localUser.Authenticate(OnAuthenticate);
    }

    void OnAuthenticate(bool success) {
        Debug.Log("Authenticate: " + success);
    }

    public bool IsAuthenticated {
        get {
            return Social.localUser.authenticated;
        }
    }

    public void SaveScore(int score) {
        if (!IsAuthenticated) {
            return;
        }
        // The lambda captures score so that the log line names the value that was reported.
        Social.ReportScore(score, kLeaderboardId, (bool success) => {
            Debug.Log("ReportScore " + score + ": " + success);
        });
    }

    public void AceArcher(int score) {
        // For example, a score of 4 reports 40.0, while any score of 10 or more is capped at
        // 100.0.
        ReportProgress(kAceArcherId, Mathf.Min(score, kAceArcherScore) * 100.0 / kAceArcherScore);
    }

    public void ConsecKills() {
        ReportProgress(kConsecKillsId, 100.0);
    }

    public void NearMiss() {
        ReportProgress(kNearMissId, 100.0);
    }

    void ReportProgress(string achievementId, double progress) {
        if (!IsAuthenticated) {
            return;
        }
        Social.ReportProgress(achievementId, progress, (bool success) => {
            Debug.Log("ReportProgress " + achievementId + " " + progress + ": " + success);
        });
    }

    /// <summary>
    /// Unlike the reports, the two Show methods do not check authentication before they open the
    /// platform UI.
    /// </summary>
    public void ShowScore() {
        Social.ShowLeaderboardUI();
    }

    public void ShowAch() {
        Social.ShowAchievementsUI();
    }
}
