using UnityEngine;

public static class UnityAdsHelper {
    public static bool CheckConnecttion {
        get {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
