// Stand-in for Steamworks.NET's SteamManager script (global namespace): one instance kept across scenes,
// Initialized once it has started, and it delivers the queued Steam callbacks in its Update.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    bool initialized;

    public static bool Initialized => instance != null && instance.initialized;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        initialized = true;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    void Update()
    {
        Steamworks.CallbackQueue.Run();
    }
}
