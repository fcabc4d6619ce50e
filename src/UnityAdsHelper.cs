/*
 * Reports whether the device has any network reachability at all.
 */
using UnityEngine;

public static class UnityAdsHelper {
    public static bool CheckConnection {
        get {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
