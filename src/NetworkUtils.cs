using UnityEngine;

public static class NetworkUtils
{
    public static bool IsConnectionReachable()
    {
        // Reports only whether a carrier or local network is available, not that any server
        // answers.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
