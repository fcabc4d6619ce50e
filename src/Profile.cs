/*
 * Keeps two flags in PlayerPrefs as ints, 1 for true and 0 for false; an unset key reads false,
 * and each set saves at once.
 */
using UnityEngine;

public class Profile : KJSingleton<Profile> {
    const string kSecondaryModeKey = "IsSecondaryMode";
    const string kTutorialDoneKey = "IsTutorialDone";

    public bool IsSecondaryMode {
        get {
            return GetBool(kSecondaryModeKey);
        }
        set {
            SetBool(kSecondaryModeKey, value);
        }
    }

    public bool IsTutorialDone {
        get {
            return GetBool(kTutorialDoneKey);
        }
        set {
            SetBool(kTutorialDoneKey, value);
        }
    }

    bool GetBool(string key) {
        // Any stored value other than 1 reads false.
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    void SetBool(string key, bool value) {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
